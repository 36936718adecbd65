/*
 * A HUD button that reports clicks to GiftizBinding and, each frame, shows or hides its renderer
 * and picks a PackedSprite animation from the binding's state.
 */
using UnityEngine;

public class GiftizButton : HudElement {

	public override void MouseReleased ()
	{
		base.MouseReleased ();
		
		GiftizBinding.buttonClicked();
		print("CLICK");
	}
	
	void Update () 
	{
		switch( GiftizBinding.giftizButtonState )
		{
		case GiftizBinding.GiftizButtonState.Invisible:
			renderer.enabled = false;
			break;
		case GiftizBinding.GiftizButtonState.Naked:
			renderer.enabled = true;
			(sprite as PackedSprite).PlayAnim( "Naked" );
			break;
		case GiftizBinding.GiftizButtonState.Badge:
			renderer.enabled = true;
			(sprite as PackedSprite).PlayAnim( "Badge" );
			break;
		case GiftizBinding.GiftizButtonState.Warning:
			renderer.enabled = true;
			(sprite as PackedSprite).PlayAnim( "Warning" );
			break;
		}
		
	}
}
