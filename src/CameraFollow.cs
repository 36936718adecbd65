/*
 * Drives an orthographic camera that frames the Chameleon and nearby level objects, and runs a
 * start-up overview of the whole level. The three public Calculate methods sort world positions
 * into eight priority buckets in points. CalculateViewPosition then fits a box around those
 * buckets, dropping low-priority points until the size fits, and stores the result in targetPos
 * and desiredOrthoSize. LateUpdate eases desiredPosition toward targetPos, and Update eases the
 * orthographic size, adds any drag scroll and clamps the camera to the XMIN..YMAX bounds. Start-up
 * begins when LevelLoader reports loading finished and ends through SkipStartup, after which
 * ZoomedToMax holds the level framing for about one more second.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFollow : MonoBehaviour {
	
	/// <summary>
	/// Default ceiling for maxOrthoSize; Start replaces it when DensityDPI is non-zero and then
	/// caps either value at realMaxOrthoSize.
	/// </summary>
	private const float MAX_IPHONE_ORTHOSIZE = 400.0f;
	
	public enum Theme { TERRARIUM = 0, MYSTIC}
	
	public Transform target;
	private float orthographicSize;
	/// <summary>
	/// Size the framing code wants; Update eases actualOrthoSize toward it and writes the clamped
	/// result to the camera.
	/// </summary>
	private float desiredOrthoSize;
	private float actualOrthoSize;
	/// <summary>
	/// maxOrthoSize is the cap used during play; realMaxOrthoSize is the half-height that shows the
	/// whole xView/yView rectangle and is the cap during start-up.
	/// </summary>
	private float maxOrthoSize;
	private float realMaxOrthoSize;
	private Chameleon cham;
	private Swing swing;
	
	public Theme theme;
	public bool StartUp;
	/// <summary>
	/// Framing centre written by CalculateViewPosition and ZoomToMax, with z held at -100;
	/// LateUpdate moves the camera toward it.
	/// </summary>
	private Vector3 targetPos = Vector3.zero;
	/// <summary>
	/// Counts down in Update; SkipStartup sets it to 1, so ZoomedToMax stays true for about one
	/// second after start-up ends.
	/// </summary>
	private float zoomingBackTimer;
	private float alpha = 1;
	
	/// <summary>
	/// Update clamps the camera so its visible rectangle, at the current size, stays inside
	/// XMIN..XMAX and YMIN..YMAX; YMIN is also the fall line that schedules a level reset in
	/// LateUpdate.
	/// </summary>
	public float XMIN = -1000;
	public float XMAX = 1000;
	public float YMIN = -1000;
	public float YMAX = 1000;
	/// <summary>
	/// Area the framing may show; CalculateViewPosition keeps its target rectangle inside it, and
	/// Start derives realMaxOrthoSize from its proportions.
	/// </summary>
	public float xViewMin = -1000;
	public float xViewMax = 1000;
	public float yViewMin = -1000;
	public float yViewMax = 1000;
	private float minOrthoSize = 200;
	
	private Sprite leftArrow;
	private Sprite rightArrow;
	private Sprite topArrow;
	private Sprite bottomArrow;
	private Sprite white;
	
	/// <summary>
	/// Set when a fall below YMIN schedules a reset, so the reset is scheduled once; Awake clears
	/// it for the next load.
	/// </summary>
	public	static bool	reset = false;
	
	/// <summary>
	/// While this holds, the three framing methods return early and Update eases the size at the
	/// fast rate.
	/// </summary>
	public bool ZoomedToMax{
		get{
			return StartUp || zoomingBackTimer > 0;	
		}
	}
	
	/// <summary>
	/// Reports the live instance's StartUp flag, or false when Awake has not registered an
	/// instance.
	/// </summary>
	public static bool TapToContinue{
		get{
			if (instance == null){
				return false;
			}
			return	instance.StartUp;
		}
	}
	
	/// <summary>
	/// Refills target from the first Chameleon in the scene whenever it is null, so clearing target
	/// forces a fresh lookup; it needs a Chameleon to exist.
	/// </summary>
	private Transform Target{
		get{
			if (target == null){
				target = (FindObjectOfType(typeof(Chameleon)) as Chameleon).transform;
			}
			return target;
		}
	}
	
	private float aspectRatio;
	/// <summary>
	/// Screen height over width, which turns a view width into the half-height that shows it;
	/// aspectOfYToX is the inverse.
	/// </summary>
	private float aspectOfXToY;
	private float aspectOfYToX;
	
	/// <summary>
	/// Scratch list for start-up, filled and emptied within NextTarget.
	/// </summary>
	private List<Transform> scrollPositions  = new List<Transform>();
	private int priorities = 7;
	/// <summary>
	/// Bucket 0 holds the points that must stay in view; higher indexes hold less important objects
	/// that CalculateViewPosition drops first when the view would grow too large.
	/// </summary>
	private List<List<Vector3>> points = new List<List<Vector3>>();
	
	void Awake(){
		reset = false;
		instance = this;
		// The loop runs to priorities inclusive, so points holds priorities + 1 buckets (0..7);
		// bucket 7 exists for moss, funnels and thorns.
		for (int i = 0; i <= priorities; i++){
			points.Add(new List<Vector3>());	
		}
	}
	
	void Start () {
		
		// The arrow assignments below need children with all four of these names, each carrying a
		// Sprite.
		GameObject arrows = Instantiate(Resources.Load("Prefabs/Arrows")) as GameObject;
		foreach (Transform child in arrows.transform) {
			switch(child.name){
				case "LeftArrow": leftArrow = child.GetComponent<Sprite>();break;
				case "RightArrow": rightArrow = child.GetComponent<Sprite>();break;
				case "TopArrow": topArrow = child.GetComponent<Sprite>();break;
				case "BottomArrow": bottomArrow = child.GetComponent<Sprite>();break;
			}
		}
	
		arrows = new Object () as GameObject;
		arrows = null;
		rightArrow.renderer.enabled = leftArrow.renderer.enabled = bottomArrow.renderer.enabled = topArrow.renderer.enabled = false;
		// The start-up overview begins once the level has finished loading.
		LevelLoader.loadFinished += StartZoomToMax;
		
		// Cloud children are hidden for every theme here and turned back on only for MYSTIC below.
		Sprite[] sprites1 = GetComponentsInChildren<Sprite>();
		foreach (Sprite sp in sprites1) {
			if (sp.gameObject.name == "Cloud"){	
				sp.gameObject.active = false;					
			}
			
		}
		
		Renderer	sky = null;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			if (r.gameObject.name == "Sky"){	
				sky = r;					
			}
			
		}
				
		
		
		switch(theme){
			case Theme.TERRARIUM: break;
			case Theme.MYSTIC: {
			
				
				
				foreach (Sprite sp in sprites1) {
					
					if (sp.gameObject.name == "Cloud"){	
						sp.gameObject.active = true;					
					}
					
				}
			}
			break;
		}
		// The camera, desiredPosition and targetPos all start on the player, and the size starts
		// from the camera's own value.
		cham = Target.GetComponent<Chameleon>();
		swing = Target.GetComponent<Swing>();
		actualOrthoSize = camera.orthographicSize;
		desiredOrthoSize = actualOrthoSize;
		transform.position = Target.position;
		desiredPosition = Target.position;
		targetPos = Target.position;
		aspectRatio = (float) Screen.width / (float) Screen.height;
		aspectOfXToY = (float) Screen.height / (float) Screen.width;
		aspectOfYToX = aspectRatio;
		
		// Picks the half-height that shows the whole view area: a 4000 by 2000 area on a 1.5
		// screen is wider than the screen, so the height decides and the size is 1000; a 3000 by
		// 2000 area on 16:9 is narrower, so the width decides and the size is 3000 * 0.5625 * 0.5
		// = 843.75.
		float levelAspectRatio = (xViewMax - xViewMin) / (yViewMax - yViewMin);
		if (levelAspectRatio>aspectRatio){
			maxOrthoSize = (yViewMax - yViewMin) * 0.5f;
		}else if (levelAspectRatio<aspectRatio){
			maxOrthoSize = (xViewMax - xViewMin) * aspectOfXToY * 0.5f;
		}else{
			maxOrthoSize = (yViewMax - yViewMin) * 0.5f;
		}
		
		realMaxOrthoSize = maxOrthoSize;
		
		minOrthoSize = 200;
		maxOrthoSize = MAX_IPHONE_ORTHOSIZE;
		
		// Screen height divided by DensityDPI / 160: at density 320 the divisor is 2, so a
		// 1280-pixel-high screen gives 640, which is then capped by realMaxOrthoSize.
		if (DisplayMetricsAndroid.DensityDPI != 0){
			maxOrthoSize = Screen.height/(DisplayMetricsAndroid.DensityDPI/160);
		}
		
		if (maxOrthoSize > realMaxOrthoSize)
			maxOrthoSize = realMaxOrthoSize;
	}
	
	/// <summary>
	/// Puts every Star and the BugSpawn into bucket 0, frames them, then sets the size to
	/// realMaxOrthoSize so the whole view area shows. StartZoomToMax has already set StartUp, so
	/// CalculateViewPosition caps at realMaxOrthoSize and skips its shrinking step. If the scene
	/// holds neither kind of object, nothing is framed and no tap prompt appears.
	/// </summary>
	void NextTarget(){ 
		
		Object[] objects = FindObjectsOfType(typeof(Star));
		foreach (Star	sta in objects) {
			scrollPositions.Add(sta.transform);
		}
		
		BugSpawn	bugSpawn = FindObjectOfType(typeof(BugSpawn)) as BugSpawn;
		if (bugSpawn){
			scrollPositions.Add(bugSpawn.transform);
		}
		
		if (scrollPositions.Count > 0){
			// Clearing every bucket leaves bucket 0 as the only non-empty one, so
			// CalculateViewPosition works down to it.
			for (int i = 0;i<points.Count;i++){
				points[i].Clear();	
			}
			
			for (int i = 0; i < scrollPositions.Count; i++){
				points[0].Add(scrollPositions[i].position);
			}
			scrollPositions.Clear();
			CalculateViewPosition(priorities,0);
			
			desiredOrthoSize = realMaxOrthoSize;
			
			LevelLoader.Instance.ShowTapToStart();
		}
	}
	
	/// <summary>
	/// The forced framing runs after StartUp is cleared but before the timer is set; in the other
	/// order, ZoomedToMax would be true and that call would return at once.
	/// </summary>
	public void SkipStartup(){
		
		rightArrow.renderer.enabled = leftArrow.renderer.enabled = bottomArrow.renderer.enabled = topArrow.renderer.enabled = false;
		StartUp = false;
		// Update does nothing while target is null; the Target getter refills it, which the
		// framing call below does once it passes its early returns.
		target = null;
		CalculateViewPositionStationary(true);
		zoomingBackTimer = 1;
		LevelLoader.Instance.HideTapToStart();
	}
	
	private Star[] stars;
	private Paint[] paints;
	private Thorn[] thorns;
	private WindFunnel[] funnels;
	private Moss[] moss;
		
	private BugSpawn	Bug;
	
	Vector3 desiredPosition = Vector3.zero;
	
	void LateUpdate(){
		
		// Each frame moves a Time.deltaTime * 2 share of the remaining distance, about 3.3% at 60
		// fps. The result becomes desiredPosition, which Update scrolls, clamps and applies on the
		// next frame, since Unity runs Update before LateUpdate.
		Vector3 currentPos = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 2);
		currentPos.z = -100;
		Vector3 camTargetPosition = cham.transform.position;
		
		// A live player below YMIN schedules LevelLoader.Reset one second later and plays the fall
		// voice; reset keeps later frames from scheduling it again.
		if (!reset){
			if (camTargetPosition.y < YMIN){
				if (swing.GetState != Swing.State.DEAD){
					reset = true;
					Invoke("Reset", 1);
					AudioManager.Play(cham.audio,AudioManager.SFX.VOICE_FALL, 0.15f);
				}
			}	
		}
	
		
		if (swing.GetState == Swing.State.AWAIT_LAUNCH){
			desiredPosition = currentPos + (Target.position - currentPos);
		}
		desiredPosition = currentPos;
		
	}
	
	void Reset(){
		LevelLoader.Reset();
	}
	
	void OnDestroy(){
		LevelLoader.loadFinished -= StartZoomToMax;
	}
	
	Vector3 startPosition = Vector3.zero;
	float scrollX = 0;
	float scrollY = 0;
	
	/// <summary>
	/// Update calls this only while StartUp is true. A press becomes a drag once the pointer moves
	/// more than 5% of the screen width from where it went down. The offset then scales with
	/// realMaxOrthoSize: a 200-pixel rightward drag on a 1000-pixel-high screen with
	/// realMaxOrthoSize 1000 gives scrollX = -200 / 1000 * 1000 / 10 = -20.
	/// </summary>
	public void UpdateDragging(){
		if (ChamInput.MouseDown){
			if (!mouseDown){
				startPosition = Input.mousePosition;
				mouseDown = true;
			}
			
			if (Vector3.Distance(startPosition,Input.mousePosition) > Screen.width * 0.05f){
				dragging = true;
			}
			
			if (dragging){
				scrollX = -(Input.mousePosition.x - startPosition.x) / Screen.height * realMaxOrthoSize/10;
				
				scrollY = -(Input.mousePosition.y - startPosition.y) / Screen.height * realMaxOrthoSize/10;
			}
			
		}else{
			
			// A release without a drag counts as a tap and ends start-up through Release after 0.1
			// s. A release after a drag only clears the press state and keeps the scroll offset.
			if (ChamInput.MouseReleased && !dragging){
				Invoke("Release",0.1f);
				
			}else{
				mouseDown = false;
				dragging = false;
			}
			
		}
	}
	
	void Release(){
		SkipStartup();
		dragging = false;
		mouseDown = false;
		scrollX = 0;
		scrollY = 0;
	}
	
	/// <summary>
	/// Aims at the centre of the view area, shifted by the given scroll, at the size that shows the
	/// whole area.
	/// </summary>
	public void ZoomToMax(float scrollX, float scrollY){
		desiredOrthoSize = realMaxOrthoSize;
		
		targetPos = new Vector3(xViewMin + (xViewMax - xViewMin) * 0.5f + scrollX ,yViewMin +(yViewMax - yViewMin) * 0.5f + scrollY,-100);
	}
	
	/// <summary>
	/// Subscribed to LevelLoader.loadFinished in Start: shows the scroll arrows, enters start-up
	/// with no scroll offset and frames the level through NextTarget.
	/// </summary>
	public void StartZoomToMax(){
		
		rightArrow.renderer.enabled = leftArrow.renderer.enabled = topArrow.renderer.enabled = bottomArrow.renderer.enabled = true;
		StartUp = true;
		scrollX = 0;
		scrollY = 0;
		NextTarget();
		
	}
	
	/// <summary>
	/// Framing while the player is neither swinging nor falling. It runs every tenth frame unless
	/// force is set, refills the buckets around Target and hands all of them to
	/// CalculateViewPosition.
	/// </summary>
	public void CalculateViewPositionStationary(bool force){
		
		if (Time.frameCount % 10 != 0 && !force)
			return;
		
		if (ZoomedToMax || StartUp)
			return;
		
		// Clears every bucket, 0..7, so no call carries entries from an earlier one.
		for (int i = 0;i <= priorities;i++){
			if (points[i] != null)
				points[i].Clear();	
		}
		
		if ((!LevelLoader.Instance.doneLoading) || (HudManager.MenuActive) || Target == null || cham == null){
			return;
		}
		
		// Colliders on layer 9 within 900 units are each expected to be a SphereCollider carrying
		// an AnchorPoint.
		Collider[] colliders = Physics.OverlapSphere(Target.position,450 * 2,1 << 9);
	
		for (int i = 0; i < colliders.Length; i++){
			SphereCollider areaCollider = colliders[i] as SphereCollider;
			
			AnchorPoint anchor = areaCollider.GetComponent<AnchorPoint>();
				
			// Same-colour anchors that are beyond 450 or not above the player go to bucket 5.
			// Other-colour anchors within 450 go to bucket 3, and the remaining same-colour
			// anchors, near and above, go to bucket 1. Other-colour anchors beyond 450 are left
			// out.
			if (Vector3.Distance(anchor.transform.position, Target.position) > 450 || anchor.transform.position.y <= Target.position.y){
				if (anchor.color == cham.currentColor){
					points[5].Add(areaCollider.transform.position);
					continue;
				}
			}
			if(anchor.color != cham.currentColor && Vector3.Distance(anchor.transform.position, Target.position) <= 450){
				points[3].Add(areaCollider.transform.position);
			}else if (anchor.color == cham.currentColor){
				points[1].Add(areaCollider.transform.position);
			}
		}
			
			
		// Each object kind is looked up once and cached; entries destroyed since then compare
		// equal to null and are skipped.
		if (moss == null){
			Object[] objects = FindObjectsOfType(typeof(Moss));
			moss = new Moss[objects.Length];
			for (int i = 0; i < moss.Length; i++){
				moss[i] = objects[i] as Moss;
			}
		}
		
		for (int i = 0;i < moss.Length;i++){
			if (moss[i] == null || moss[i].Transform == null){
				
				continue;
			}
			// The reach here is 450 * 1.75 = 787.5; paint uses 675 and thorns 450.
			if (Vector3.Distance(moss[i].Transform.position,Target.position) < 450 * 1.75f){
				points[7].Add(moss[i].Transform.position);
				
			}
		}
			
		if (funnels == null){
			Object[] objects = FindObjectsOfType(typeof(WindFunnel));
			funnels = new WindFunnel[objects.Length];
			for (int i = 0; i < funnels.Length; i++){
				funnels[i] = objects[i] as WindFunnel;
			}
		}
		
		for (int i = 0;i < funnels.Length;i++){
			if (funnels[i] == null){
				continue;
			}
			if (Vector3.Distance(funnels[i].Transform.position,Target.position) < 450 * 1.75f){
				points[6].Add(funnels[i].Transform.position);
				
			}
		}
		
		if (stars == null){
			Object[] objects = FindObjectsOfType(typeof(Star));
			stars = new Star[objects.Length];
			for (int i = 0; i < stars.Length; i++){
				stars[i] = objects[i] as Star;
			}
		}
		
		for (int i = 0;i < stars.Length;i++){
			if (stars[i] == null){
				continue;
			}
			if (Vector3.Distance(stars[i].Transform.position,Target.position) < 450 * 1.75f){
				points[1].Add(stars[i].Transform.position);
				
			}
		}
		
		if (paints == null){
			Object[] objects = FindObjectsOfType(typeof(Paint));
			paints = new Paint[objects.Length];
			for (int i = 0; i < paints.Length; i++){
				paints[i] = objects[i] as Paint;
			}
		}
				for (int i = 0;i < paints.Length;i++){
			if (paints[i] == null){
				continue;
			}
			if (Vector3.Distance(paints[i].Transform.position,Target.position) < 450 * 1.5f){
				points[2].Add(paints[i].Transform.position);
				
			}
		}
		
		if (thorns == null){
			Object[] objects = FindObjectsOfType(typeof(Thorn));
			thorns = new Thorn[objects.Length];
			for (int i = 0; i < thorns.Length; i++){
				thorns[i] = objects[i] as Thorn;
			}
		}
		
		for (int i = 0;i < thorns.Length;i++){
			if (thorns[i] == null){
				continue;
			}
			if (Vector3.Distance(thorns[i].Transform.position,Target.position) < 450 ){
				points[7].Add(thorns[i].Transform.position);
				
			}
		}
		
		if (Bug == null){
			Bug = FindObjectOfType(typeof(BugSpawn)) as BugSpawn;
		}
		
		if (Bug && Vector3.Distance(Bug.transform.position,Target.position) < 450 * 1.75f){
				points[4].Add(Bug.transform.position);
		}
		
		// Bucket 0 is never trimmed or dropped, so these four points keep the player inside the
		// framed box.
		points[0].Add(Target.position + Vector3.up * 50);
		points[0].Add(Target.position - Vector3.up * 50);
		points[0].Add(Target.position + Vector3.right * 50);
		points[0].Add(Target.position - Vector3.right * 50);
		
		// Nearest-first order means the trimming in CalculateViewPosition, which removes the last
		// entry, drops the farthest paint or bucket-1 point first.
		points[2] = MathUtils.SortDistanceAscencing( points[2],Target.position);
		points[1] = MathUtils.SortDistanceAscencing( points[1],Target.position);
		
		CalculateViewPosition(priorities,0);
	}
	
	
	/// <summary>
	/// Fits the view to buckets 0..maxPriority and writes targetPos and desiredOrthoSize. When the
	/// fit exceeds the cap, it retries recursively. Buckets 1 to 4 lose their last point, up to ten
	/// times per bucket and never below one point. A bucket that can't shrink that way, including 5
	/// to 7, is dropped whole by lowering maxPriority.
	/// </summary>
	public void CalculateViewPosition(int maxPriority, int cycles){
		if ((!LevelLoader.Instance.doneLoading) || (HudManager.MenuActive)){
			
				return;
		}
		
		// During start-up the cap is realMaxOrthoSize, so the whole view area can show.
		float max = maxOrthoSize;
		if (StartUp)
			max = realMaxOrthoSize;
		
		
		// priority keeps the requested level for the final clamp to max.
		float	priority = maxPriority;
		if (points.Count <= maxPriority)
			maxPriority = points.Count - 1;
		
		// Empty top buckets are skipped, so the box and the trimming work on the highest bucket
		// that has points.
		while (points[maxPriority].Count == 0 && maxPriority > 0){
			maxPriority--;
		}
		
		// The box starts at the player's point, so it contains Target even when every bucket is
		// empty.
		float left = Target.position.x;
		float right = Target.position.x;
		float top = Target.position.y;
		float bottom = Target.position.y;
		
		for (int j = 0; j <= maxPriority; j++){
			foreach (Vector3 position in points[j]){
				if (position.x < left){ 	
					left = position.x;	
				}
				if (position.x > right){	
					right = position.x;
				}
				 
				if (position.y > top){	
					top = position.y;
				}
				if (position.y < bottom){	
					bottom = position.y;	
				}
			}
		}
		
		float width = right - left;
		float height = top - bottom;
		
		Vector2 center = new Vector2(left + width * 0.5f, bottom + height * 0.5f);
		// The size is half the box height or the half-height needed to show its width, whichever
		// is larger, plus a 50-unit margin. For a 1200 by 300 box on 16:9, 300 is below 1200 *
		// 0.5625 = 675, so the size is 675 * 0.5 + 50 = 387.5.
		if (height > width * aspectOfXToY){
			desiredOrthoSize = height * 0.5f + 50;
		}else{
			desiredOrthoSize = width * aspectOfXToY * 0.5f + 50;
		}
		
		// Shrinking happens only during play, never during start-up, and never once only bucket 0
		// is left.
		if (desiredOrthoSize > max && !StartUp && maxPriority > 0){
			if (points[maxPriority].Count > 1&& maxPriority < 5 && cycles < 10){
				
				points[maxPriority].RemoveAt(points[maxPriority].Count -1);
				CalculateViewPosition(maxPriority, cycles + 1);
				return;
			}else{
				CalculateViewPosition(maxPriority - 1, 0);
				return;
			}
		}
		
		if (desiredOrthoSize < minOrthoSize){
			desiredOrthoSize = minOrthoSize;	
		}
		
		// Any call made with maxPriority below priorities, as each recursive retry is, ends at the
		// cap rather than at the fitted size.
		if (desiredOrthoSize>max || priority < priorities){
			desiredOrthoSize = max;
		}
		
		// From here on, width and height are the real view extents at the chosen size.
		height = 2 * desiredOrthoSize;
		width = height * aspectOfYToX;
		
		// The view is centred when it is wider than the allowed area; otherwise it is shifted back
		// inside. With xViewMin 0, a width of 800 and center.x 300, the left edge is at -100, so
		// center.x moves to 400.
		if (width > xViewMax - xViewMin){
			center.x = (xViewMax - xViewMin) * 0.5f + xViewMin;	
		}else{
			if (center.x - width * 0.5f < xViewMin){
				center.x = center.x + Mathf.Abs(xViewMin - (center.x - width * 0.5f));
			}
			if (center.x + width * 0.5f > xViewMax){
				center.x = center.x - Mathf.Abs((center.x + width * 0.5f)-xViewMax);
			}
		}
		
		if (height > yViewMax - yViewMin){
			center.y = (yViewMax - yViewMin) * 0.5f + yViewMin;
		}else{
			if (center.y - height * 0.5f < yViewMin){
				center.y = center.y + Mathf.Abs(yViewMin - (center.y - height * 0.5f));
			}
			if (center.y + height * 0.5f > yViewMax){
				center.y = center.y - Mathf.Abs((center.y + height * 0.5f) - yViewMax);
			}
		}
		
		// The Vector2 converts with z 0, so z is set to the camera depth of -100.
		targetPos = center;
		targetPos.z = -100;
	}
	
	
	/// <summary>
	/// Framing around a swing anchor, every tenth frame; most reaches are measured from anchor and
	/// grow with swingRange instead of centring on the player.
	/// </summary>
	public void CalculateViewPositionSwinging(Vector3 anchor, float swingRange, AnchorPoint.AnchorType anchorType){
		if (Time.frameCount % 10 != 0)
			return;
		
		if (ZoomedToMax || StartUp)
			return;
		
		for (int i = 0;i <= priorities;i++){
			if (points[i] != null)
				points[i].Clear();	
		}
		
		if ((!LevelLoader.Instance.doneLoading) || (HudManager.MenuActive)){
			return;
		}
		
		// Colliders on layer 8 are each expected to be a BoxCollider carrying a GroundRect.
		Collider[] colliders = Physics.OverlapSphere(anchor,450 * 2 + swingRange,1 << 8);
		
		for (int i = 0; i < colliders.Length; i++){
			BoxCollider areaCollider = colliders[i] as BoxCollider;

			// Other-colour ground whose top reaches above the anchor is skipped. For the rest, a
			// point half the passed rectangle height above the box centre, on the side
			// GetPointOnRectangle picks toward the anchor, goes to bucket 5 when it lies below the
			// anchor.
			if (areaCollider.GetComponent<GroundRect>().color != cham.currentColor && areaCollider.transform.position.y + areaCollider.transform.localScale.y * 100 > anchor.y){
				continue;
			}
			
			Vector3 position = Vector3.zero;
			position.y = areaCollider.transform.position.y + areaCollider.transform.localScale.y * 50;
			position.x = MathUtils.GetPointOnRectangle(areaCollider.transform.position,areaCollider.transform.localScale.x * 100,areaCollider.transform.localScale.y * 100,anchor).x;
			
			if (position.y < anchor.y){
				points[5].Add(position);
			}
			
		}
		
		
		Collider[] sc = Physics.OverlapSphere(anchor,450 + swingRange,1 << 9);
		
		for (int i = 0; i < sc.Length; i++){
			SphereCollider areaCollider = sc[i] as SphereCollider;
			
			AnchorPoint anchor2 = areaCollider.GetComponent<AnchorPoint>();
				
			// Same-colour anchors beyond the reach go to bucket 5, other-colour ones inside it to
			// bucket 3 and same-colour ones within it to bucket 1. Other-colour anchors at or
			// beyond the reach are left out.
			if (Vector3.Distance(anchor2.transform.position, anchor) > 450 + swingRange && anchor2.color == cham.currentColor){

					points[5].Add(areaCollider.transform.position);
					continue;
			}else if(anchor2.color != cham.currentColor && Vector3.Distance(anchor2.transform.position, anchor) < 450 + swingRange){
				points[3].Add(areaCollider.transform.position);
			}else if (anchor2.color == cham.currentColor){
				points[1].Add(areaCollider.transform.position);
			}
		}
			
			
		if (moss == null){
			Object[] objects = FindObjectsOfType(typeof(Moss));
			moss = new Moss[objects.Length];
			for (int i = 0; i < moss.Length; i++){
				moss[i] = objects[i] as Moss;
			}
		}
		
		// Moss and funnel distances are still measured from Target. Here moss fills bucket 6 and
		// funnels bucket 7, the reverse of the stationary case.
		for (int i = 0;i < moss.Length;i++){
			if (moss[i] == null){
				continue;
			}
			if (Vector3.Distance(moss[i].Transform.position,Target.position) < 450 * 1.75f){
				points[6].Add(moss[i].Transform.position);
				
			}
		}
			
		if (funnels == null){
			Object[] objects = FindObjectsOfType(typeof(WindFunnel));
			funnels = new WindFunnel[objects.Length];
			for (int i = 0; i < funnels.Length; i++){
				funnels[i] = objects[i] as WindFunnel;
			}
		}
		
		for (int i = 0;i < funnels.Length;i++){
			if (funnels[i] == null){
				continue;
			}
			if (Vector3.Distance(funnels[i].Transform.position,Target.position) < 450 * 1.75f){
				points[7].Add(funnels[i].Transform.position);
				
			}
		}
		
		if (stars == null){
			Object[] objects = FindObjectsOfType(typeof(Star));
			stars = new Star[objects.Length];
			for (int i = 0; i < stars.Length; i++){
				stars[i] = objects[i] as Star;
			}
		}
		
		for (int i = 0;i < stars.Length;i++){
			if (stars[i] == null){
				continue;
			}
			if (Vector3.Distance(stars[i].Transform.position,anchor) < 450 * 1.75f){
				points[1].Add(stars[i].Transform.position);
				
			}
		}
		
		
		if (paints == null){
			Object[] objects = FindObjectsOfType(typeof(Paint));
			paints = new Paint[objects.Length];
			for (int i = 0; i < paints.Length; i++){
				paints[i] = objects[i] as Paint;
			}
		}
		
		for (int i = 0;i < paints.Length;i++){
			if (paints[i] == null){
				continue;
			}
			// Paint reach is 562.5 here, against 675 in the other two framings.
			if (Vector3.Distance(paints[i].Transform.position,anchor) < 450 * 1.25f){
				points[2].Add(paints[i].Transform.position);
				
			}
		}
		
		if (thorns == null){
			Object[] objects = FindObjectsOfType(typeof(Thorn));
			thorns = new Thorn[objects.Length];
			for (int i = 0; i < thorns.Length; i++){
				thorns[i] = objects[i] as Thorn;
			}
		}
		
		for (int i = 0;i < thorns.Length;i++){
			if (thorns[i] == null){
				continue;
			}
			if (Vector3.Distance(thorns[i].Transform.position,anchor) < 450){
				points[7].Add(thorns[i].Transform.position);
				
			}
		}
		
		if (Bug == null){
			Bug = FindObjectOfType(typeof(BugSpawn)) as BugSpawn;
		}
		
		if (Bug && Vector3.Distance(Bug.transform.position,anchor) < 450 * 1.75f){
				points[4].Add(Bug.transform.position);
		}
		
		
		
		// Bucket 0 spans the swing arc: left, right and below by swingRange, and above only for
		// LOTUS anchors.
		points[0].Add(anchor + Vector3.right * swingRange);
		points[0].Add(anchor - Vector3.right * swingRange);
		if (anchorType == AnchorPoint.AnchorType.LOTUS)
			points[0].Add(anchor + Vector3.up * swingRange);
		points[0].Add(anchor - Vector3.up * swingRange);
		
		points[2] = MathUtils.SortDistanceAscencing( points[2],anchor);
		points[1] = MathUtils.SortDistanceAscencing( points[1],anchor);
		
		CalculateViewPosition(priorities, 0);
	}
	

	
	/// <summary>
	/// Framing during a fall, every second frame, around the player and the given position. Bucket
	/// 0 gets that position and points 450 away in four directions, a 900-unit square. On 16:9 that
	/// square needs 900 * 0.5 + 50 = 500 before the cap, since its height beats 900 * 0.5625 =
	/// 506.25 / 2-based width. The bucket lists are not sorted here, so trimming removes the
	/// last-added points.
	/// </summary>
	public void CalculateViewPositionFalling(Vector3 targetPosition){
		if (ZoomedToMax || StartUp)
			return;
		
		if (Time.frameCount % 2 != 0)
			return;
		
		for (int i = 0;i <= priorities;i++){
			if (points[i] != null)
				points[i].Clear();	
		}
		
		if ((!LevelLoader.Instance.doneLoading) || (HudManager.MenuActive) || Target == null || cham == null){
			return;
		}
		
		Collider[] colliders = Physics.OverlapSphere(Target.position,450 * 2,1 << 9);
		
		for (int i = 0; i < colliders.Length; i++){
			SphereCollider areaCollider = colliders[i] as SphereCollider;
			
			AnchorPoint anchor2 = areaCollider.GetComponent<AnchorPoint>();
				
			if (Vector3.Distance(anchor2.transform.position, Target.position) > 450 || anchor2.transform.position.y <= Target.position.y){
				if (anchor2.color == cham.currentColor){
					points[5].Add(areaCollider.transform.position);
					continue;
				}
			}
			if(anchor2.color != cham.currentColor && Vector3.Distance(anchor2.transform.position, Target.position) <= 450){
				points[3].Add(areaCollider.transform.position);
			}else if (anchor2.color == cham.currentColor){
				points[1].Add(areaCollider.transform.position);
			}
		}
			
			
		if (moss == null){
			Object[] objects = FindObjectsOfType(typeof(Moss));
			moss = new Moss[objects.Length];
			for (int i = 0; i < moss.Length; i++){
				moss[i] = objects[i] as Moss;
			}
		}
		
		for (int i = 0;i < moss.Length;i++){
			if (moss[i] == null){
				continue;
			}
			if (Vector3.Distance(moss[i].Transform.position,Target.position) < 450 * 1.75f){
				points[6].Add(moss[i].Transform.position);
				
			}
		}
			
		if (funnels == null){
			Object[] objects = FindObjectsOfType(typeof(WindFunnel));
			funnels = new WindFunnel[objects.Length];
			for (int i = 0; i < funnels.Length; i++){
				funnels[i] = objects[i] as WindFunnel;
			}
		}
		
		for (int i = 0;i < funnels.Length;i++){
			if (funnels[i] == null){
				continue;
			}
			if (Vector3.Distance(funnels[i].Transform.position,Target.position) < 450 * 1.75f){
				points[7].Add(funnels[i].Transform.position);
				
			}
		}
		
		if (stars == null){
			Object[] objects = FindObjectsOfType(typeof(Star));
			stars = new Star[objects.Length];
			for (int i = 0; i < stars.Length; i++){
				stars[i] = objects[i] as Star;
			}
		}
		
		for (int i = 0;i < stars.Length;i++){
			if (stars[i] == null){
				continue;
			}
			if (Vector3.Distance(stars[i].Transform.position,Target.position) < 450 * 1.75f){
				points[1].Add(stars[i].Transform.position);
				
			}
		}
		
		if (paints == null){
			Object[] objects = FindObjectsOfType(typeof(Paint));
			paints = new Paint[objects.Length];
			for (int i = 0; i < paints.Length; i++){
				paints[i] = objects[i] as Paint;
			}
		}
				for (int i = 0;i < paints.Length;i++){
			if (paints[i] == null){
				continue;
			}
			if (Vector3.Distance(paints[i].Transform.position,Target.position) < 450 * 1.5f){
				points[2].Add(paints[i].Transform.position);
				
			}
		}
		
		if (thorns == null){
			Object[] objects = FindObjectsOfType(typeof(Thorn));
			thorns = new Thorn[objects.Length];
			for (int i = 0; i < thorns.Length; i++){
				thorns[i] = objects[i] as Thorn;
			}
		}
		
		for (int i = 0;i < thorns.Length;i++){
			if (thorns[i] == null){
				continue;
			}
			if (Vector3.Distance(thorns[i].Transform.position,Target.position) < 450 ){
				points[7].Add(thorns[i].Transform.position);
				
			}
		}
		
		if (Bug == null){
			Bug = FindObjectOfType(typeof(BugSpawn)) as BugSpawn;
		}
		
		if (Bug && Vector3.Distance(Bug.transform.position,Target.position) < 450 * 1.75f){
				points[4].Add(Bug.transform.position);
		}
		
		points[0].Add(targetPosition);
		points[0].Add(targetPosition + Vector3.right * 450);
		points[0].Add(targetPosition - Vector3.right * 450);
		points[0].Add(targetPosition + Vector3.up * 450);
		points[0].Add(targetPosition - Vector3.up * 450);
		
		CalculateViewPosition(priorities, 0);
	}
	
	/// <summary>
	/// Set in Awake; TapToContinue reads it.
	/// </summary>
	static CameraFollow	instance = null;
	
	// Update is called once per frame
	void Update () {
		
		// After SkipStartup clears target, this waits until the Target getter has refilled it.
		if (!target || !cham)
			return;
		
		
		if (StartUp){
			UpdateDragging();	
		}
			
		zoomingBackTimer -= Time.deltaTime;
		
		
		//SCROLL		
		Vector3 resultPos = transform.position;
		// Fades white by 0.05 alpha per frame until alpha reaches zero.
		if (alpha>0 && white){
			alpha -= 0.05f;
			Color col = white.color;
			col.a = alpha;
			white.SetColor(col);
		}
		
		if(target)
			resultPos = target.position;
		
		resultPos.z = -100;
		
		// The size eases at rate 5 while the level view is held. Otherwise it grows at rate 1.5
		// and shrinks at rate 0.5.
		if (ZoomedToMax || zoomingBackTimer > 0){
			actualOrthoSize = Mathf.Lerp(actualOrthoSize, desiredOrthoSize, Time.deltaTime * 5);	
		}else{
		
			actualOrthoSize = Mathf.Lerp(actualOrthoSize, desiredOrthoSize, Time.deltaTime * (desiredOrthoSize < actualOrthoSize ? 0.5f : 1.5f));
		}
		// The upper limit is lifted during start-up, so realMaxOrthoSize can exceed maxOrthoSize.
		float clampedOrtho = Mathf.Clamp(actualOrthoSize, minOrthoSize, StartUp ? Mathf.Infinity: maxOrthoSize);
		camera.orthographicSize = clampedOrtho;
		//end scroll
		
		//follow
		Vector3 resPos = desiredPosition + new Vector3(scrollX, scrollY, 0);
		// clampedOrtho / aspectOfXToY is the visible half-width. At size 400 on 16:9 it is 711.1,
		// so with XMIN -1000 the centre can't go left of -288.9.
		resPos.x = Mathf.Clamp(resPos.x, XMIN+(clampedOrtho)/aspectOfXToY, XMAX-(clampedOrtho)/aspectOfXToY);
		resPos.y = Mathf.Clamp(resPos.y, YMIN+(clampedOrtho), YMAX - (clampedOrtho));
		transform.position = resPos;
		
		ParralaxManager.UpdateParralax();
	}
	
	private bool	mouseDown;
	public	bool	dragging;
	
	/// <summary>
	/// Editor view shows the camera's current rectangle, the XMIN..YMAX camera bounds, the view
	/// area in green, the 450 radius around the player and every bucket point.
	/// </summary>
	void OnDrawGizmos(){
		
		Rect r = new Rect(transform.position.x - camera.orthographicSize *aspectRatio,transform.position.y - camera.orthographicSize ,camera.orthographicSize*aspectRatio*2,camera.orthographicSize*2);
		
		Gizmos.DrawWireCube(new Vector3(r.xMin + r.width * 0.5f, r.yMax - r.height * 0.5f , 0 ),new Vector3(r.width,r.height,1));
		r = new Rect(XMIN,YMIN,XMAX - XMIN ,YMAX - YMIN);
		Gizmos.DrawWireCube(new Vector3(r.xMin + r.width * 0.5f, r.yMax - r.height * 0.5f, 0 ),new Vector3(r.width,r.height,1));
		
		r = new Rect(xViewMin,yViewMin,xViewMax - xViewMin,yViewMax - yViewMin);
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(new Vector3(r.xMin + r.width * 0.5f, r.yMax - r.height * 0.5f, 0 ),new Vector3(r.width,r.height,1));
		Gizmos.color = Color.white;
		
		if(Target)
			Gizmos.DrawWireSphere(Target.position, 450);
		
		for (int i = 0; i < points.Count;i++)
			foreach(Vector3 p in points[i]){
				Gizmos.DrawWireSphere(p, 1);
			}
		
	}
	
	private static Dictionary<string,int>	ai;
}
