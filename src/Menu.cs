/*
 * Base class for paged HUD menus whose button pages sit side by side, ScreenWidth apart.
 * Subclasses fill menuButtons in SpawnMenuPages after setting pageCenter and PAGE_COUNT. Update
 * runs UpdateFunction, which either plays a one-time-unit slide in or out, or turns horizontal
 * drags into page changes and eases currentPos toward pageCenter. LateUpdate, while the menu is
 * active or sliding out, scales the menu to the camera's orthographic size and places it at
 * currentPos relative to the camera. Page dots and a page-number label are built only when there
 * is more than one page, and every later use checks for them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class Menu : MonoBehaviour
{
    protected List<GameObject[]> menuButtons = new List<GameObject[]>();
    List<Vector3[]> baseLocalPositions;
    bool pressed = false;
    bool dragging = false;
    internal int page = 0;
    internal static int pageOffset = 0;

    protected bool movingIn = false;
    protected bool movingOut = false;

    protected int PAGE_COUNT = 1;

    /// <summary>
    /// Signed horizontal drag total since the last press. It is positive when the pointer moved
    /// left.
    /// </summary>
    float distance;

    public float spacing = 140;

    protected Vector3 startPos;

    Vector3 scrollPos = Vector3.zero;

    /// <summary>
    /// Shared prefab cache, loaded on first use by PageDot.
    /// </summary>
    static Object pagedot = null;

    protected Vector3 currentPos;

    protected Vector3 pageCenter = Vector3.zero;

    protected float ScreenWidth = 1200, scaleRatio = 1;

    protected Object PageDot
    {
        get
        {
            if (pagedot == null)
                pagedot = Resources.Load("Prefabs/pagedot");
            return pagedot;
        }
    }

    /// <summary>
    /// Registration with HudManager happens in Awake and is undone in OnDestroy.
    /// </summary>
    void Awake()
    {
        startPos = transform.position;

        HudManager.RegisterMenu(this);
    }

    Transform[] pageDots;

    Sprite[] pageDotSprites;

    Vector3[] pageDotPositions;

    int selectedPageDot = 0;

    TextSprite pageSprite;

    Color selectedColor, unselectedColor;

    void OnDestroy()
    {
        pagedot = new Object();
        pagedot = null;

        HudManager.UnregisterMenu(this);
    }

    public bool Dragging
    {
        // True while any drag, press or slide is in progress.
        get { return dragging || pressed || movingIn || movingOut; }
    }

    protected bool menuActive = false;

    protected virtual void SpawnMenuPages()
    {
        // With one page, pageDots stays null. MoveOut, ActivatePages and LateUpdateFunction check
        // for that.
        if (PAGE_COUNT <= 1)
            return;

        pageDotPositions = new Vector3[PAGE_COUNT];
        pageDots = new Transform[PAGE_COUNT];
        pageDotSprites = new Sprite[PAGE_COUNT];

        selectedColor = Color.white;
        selectedColor.a = 1;

        unselectedColor = Color.black;
        unselectedColor.a = 0.85f;

        // The label is initialised at unit scale and then halved. The same three steps repeat
        // wherever the page number changes.
        pageSprite = (Instantiate(Resources.Load("Prefabs/HUD/TextSprite")) as GameObject).GetComponent<TextSprite>();
        pageSprite.Text = "1";
        pageSprite.Center = true;
        pageSprite.fontType = TextSprite.FontType.MENU;
        pageSprite.transform.parent = transform;
        pageSprite.transform.localScale = Vector3.one;
        pageSprite.Init();
        pageSprite.transform.localScale = Vector3.one * 0.5f;

        pageSprite.SetActive(false);
        
        for (int i = 0; i < PAGE_COUNT; i++)
        {
            GameObject pagedot = Instantiate(PageDot) as GameObject;

            pagedot.transform.parent = transform;

            // Dots sit 60 apart, centred. Example with 3 pages: dots at x = -60, 0, 60.
            Vector3 localpos = new Vector3(-(PAGE_COUNT - 1) * 0.5f * 60 + 60 * i, -350, -50);

            pagedot.transform.localPosition = localpos;

            pagedot.active = false;

            pageDotSprites[i] = pagedot.GetComponent<Sprite>();

            pageDotPositions[i] = localpos;

            pageDots[i] = pagedot.transform;

            if (i != page)
            {
                pageDotSprites[i].SetColor(unselectedColor);
            }
            else
            {
                pageDotSprites[i].SetColor(selectedColor);
            }
        }

        // Covers a page index set before spawning, so the dot and label match it.
        if (selectedPageDot != page)
        {
            pageDotSprites[selectedPageDot].SetColor(unselectedColor);
            selectedPageDot = page;
            pageDotSprites[selectedPageDot].SetColor(selectedColor);

            pageSprite.Text = "" + (selectedPageDot + 1);
            pageSprite.transform.localScale = Vector3.one;
            pageSprite.Init();
            pageSprite.transform.localScale = Vector3.one * 0.5f;
        }
    }

    protected virtual void UpdateFunction()
    {
        if (movingIn || movingOut)
        {
            // A slide lasts until moveTime reaches 1, counted in HudManager.DeltaTime, eased by
            // SmoothStep.
            moveTime += HudManager.DeltaTime;

            currentPos = Vector3.Lerp(moveStart, moveEnd, MathUtils.SmoothStep(0, 1, moveTime));

            if (movingIn)
            {
                // Both directions hide every page but the current one once, at the start of the
                // slide.
                if (!pagesDisabled)
                {
                    DisableInactivePages(0);
                    pagesDisabled = true;
                }
            }
            else
            {
                if (!pagesDisabled)
                {
                    DisableInactivePages(0);
                    pagesDisabled = true;
                }
            }

			if (moveTime >= 1)
			{
				// Sliding in turns everything on, then trims back to the current page. Sliding out
				// turns all buttons and dots off.
				if (movingIn)
				{
					ActivatePages(true);
					DisableInactivePages(0);
				}
				else if (movingOut)
				{
					ActivatePages(false);
				}

				// Called before the flags are cleared, so overrides can still read movingOut.
				DoneMoving();

				movingIn = movingOut = false;
			}

            return;
        }

        // Swipes are ignored unless the menu has slid in.
        if (!menuActive) return;

        if (!dragging && pressed) pressed = false;

        if (ChamInput.MousePressed)
        {
            scrollPos = ChamInput.MousePosition;
            distance = 0;
        }
        else if (ChamInput.MouseReleased)
        {
            // distance accumulates old x minus new x. Dragging from x = 500 to x = 400 gives +100,
            // which moves to the next page and shifts pageCenter one ScreenWidth left. Any nonzero
            // total flips a page if one exists in that direction.
            if (distance < 0)
            {
                if (page > 0)
                {
                    --page;
                    pageCenter.x += ScreenWidth;
                    // The new page and its neighbours are shown while the view settles.
                    // pagesDisabled = false lets the settle branch trim back to one page.
                    ActivatePages(true);
                    DisableInactivePages(1);
                    pagesDisabled = false;
                }
            }
            else if (distance > 0)
            {
                if (page < PAGE_COUNT - 1)
                {
                    ++page;
                    pageCenter.x -= ScreenWidth;
                    ActivatePages(true);
                    DisableInactivePages(1);
                    pagesDisabled = false;
                }
            }

            // Reached only when the page changed, which needs more than one page, so the dot
            // arrays exist.
            if (selectedPageDot != page)
            {
                pageDotSprites[selectedPageDot].SetColor(unselectedColor);
                selectedPageDot = page;
                pageDotSprites[selectedPageDot].SetColor(selectedColor);

                pageSprite.Text = "" + (selectedPageDot + 1);
                pageSprite.transform.localScale = Vector3.one;
                pageSprite.Init();
                pageSprite.transform.localScale = Vector3.one * 0.5f;
            }

            if (dragging)
            {
                dragging = false;
            }
            else if (pressed)
            {
                pressed = false;
            }
        }
        else if (ChamInput.MouseDown)
        {
            // A drag starts only after the pointer moves more than 30 units from the press and
            // there is more than one page. Resetting scrollPos stops the view from jumping by that
            // 30-unit slack.
            if (!dragging && Vector3.Distance(scrollPos, ChamInput.MousePosition) > 30 && PAGE_COUNT > 1)
            {
                dragging = true;
                pressed = true;
                scrollPos = ChamInput.MousePosition;
                ActivatePages(true);
                DisableInactivePages(1);
            }

            if (!dragging) return;

            // The view follows the pointer, while distance records the opposite sign for the
            // release check.
            currentPos += (ChamInput.MousePosition.x - scrollPos.x)* Vector3.right;
            distance += scrollPos.x - ChamInput.MousePosition.x;
            scrollPos = ChamInput.MousePosition;
        }
        else
        {
            // Each frame closes 10 × DeltaTime of the remaining gap; at 0.016 s per frame that is
            // 16%. Within 1 unit of the centre, neighbour pages are hidden.
            currentPos += (pageCenter - currentPos) * HudManager.DeltaTime * 10;
            
            if (!pagesDisabled)
            {
                if (Vector3.Distance(currentPos, pageCenter) < 1)
                {
                    DisableInactivePages(0);
                    pagesDisabled = true;
                }
            }
        }
    }


    void Update()
    {
        UpdateFunction();
    }


    Vector3 moveStart;
    Vector3 moveEnd;

    float moveTime;

    bool pagesDisabled = false;

    /// <summary>
    /// Hides the dots at once and slides one ScreenWidth in the direction of dir. Clearing
    /// menuActive stops input, while LateUpdate keeps positioning the menu through movingOut.
    /// </summary>
    public void MoveOut(int dir)
    {

        if (pageDots != null)
        {
            for (int i = 0; i < pageDots.Length; ++i)
            {
                pageDots[i].gameObject.active = false;
            }

            pageSprite.SetActive(false);
        }

        moveStart = pageCenter;
        currentPos = pageCenter;
        moveEnd = pageCenter + dir * Vector3.right * (ScreenWidth);

        moveTime = 0;

        movingOut = true;

        menuActive = false;
        pagesDisabled = false;
    }

    /// <summary>
    /// Starts one ScreenWidth on the side opposite dir and slides to pageCenter. With dir = 1 it
    /// starts at pageCenter - ScreenWidth.
    /// </summary>
    public virtual void MoveIn(int dir)
    {
        moveStart = pageCenter - dir * Vector3.right * (ScreenWidth);
        currentPos = moveStart;
        moveEnd = pageCenter;

        moveTime = 0;

        movingIn = true;
        menuActive = true;
        pagesDisabled = false;
    }

    /// <summary>
    /// Hook called when a slide finishes, before the moving flags are cleared.
    /// </summary>
    protected virtual void DoneMoving()
    {

    }

    /// <summary>
    /// Shows each button only if its page is within range of the current page. Range 0 keeps one
    /// page; range 1 also keeps its neighbours. The truth test skips destroyed buttons.
    /// </summary>
    void DisableInactivePages(int range)
    {
        for (int p = 0; p < menuButtons.Count; p++)
        {
            for (int i = 0; i < menuButtons[p].Length; i++)
            {
                if (menuButtons[p][i])
                    menuButtons[p][i].gameObject.SetActiveRecursively(Mathf.Abs(p - page) <= range);
            }
        }
    }

    void ActivatePages(bool active)
    {
        for (int p = 0; p < menuButtons.Count; p++)
        {
            for (int i = 0; i < menuButtons[p].Length; i++)
            {
                if (menuButtons[p][i])
                    menuButtons[p][i].gameObject.SetActiveRecursively(active);
            }
        }

        if (pageDots != null)
        {
            for (int i = 0; i < pageDots.Length; ++i)
            {
                pageDots[i].gameObject.active = active;
            }

            pageSprite.SetActive(active);
        }
    }

    void LateUpdate()
    {
        if (menuActive || movingOut)
            LateUpdateFunction();
    }

    protected virtual void LateUpdateFunction()
    {
        {
            // The reference orthographic size is 384. A size of 768 gives scaleRatio 2 and
            // ScreenWidth 2400, so page offsets track the scaled menu.
            scaleRatio = Camera.main.orthographicSize / 384f;
            transform.localScale = Vector3.one * scaleRatio;

            ScreenWidth = 1200 * scaleRatio;

            // The menu is kept 50 units in front of the camera and offset by currentPos.
            transform.localPosition = currentPos + (Camera.main.transform.position + Vector3.forward * 50);

            if (pageDots != null)
            {
                // Dots are children of the scaled menu, so undoing the menu's offset from the
                // camera, in the menu's scale, keeps them fixed on screen while the pages scroll.
                Vector3 fromCamera = (transform.position - Camera.main.transform.position) / scaleRatio;
                fromCamera.z = transform.position.z;
                for (int i = 0; i < pageDots.Length; ++i)
                {
                    pageDots[i].localPosition = pageDotPositions[i] - fromCamera;
                }

                // The page number sits 25 above and 3 to the right of the selected dot.
                pageSprite.transform.localPosition = pageDotPositions[selectedPageDot] - fromCamera + Vector3.up * 25 + Vector3.right * 3;
            }
        }
    }

}
