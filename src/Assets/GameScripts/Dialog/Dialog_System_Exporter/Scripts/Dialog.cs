/*
 * Static entry point that forwards dialog requests to one DialogControl component on the scene
 * object named "Camera Dialog". It also loads the speech-bubble arrow textures on first use and
 * caches them. Start, StartTrade and GetControl look up the component when it is not cached yet.
 * The other forwarding methods rely on one of those three having run first.
 */
using UnityEngine;

public static class Dialog
{
	/// <summary>
	/// Set on the first lookup. Unity's overloaded null check also treats a destroyed component as
	/// null, so the lookup runs again once that component is gone.
	/// </summary>
	private static DialogControl Control;
	private static Texture2D ArrowLeft;
	private static Texture2D ArrowRight;
	private static Texture2D ArrowUp;
	private static Texture2D ArrowDown;
	private static Texture2D ArrowLeftBorder;
	private static Texture2D ArrowRightBorder;
	
	public static void Start(DialogObject dialog, BaseCharacter owner)
	{
		if (Control == null){
			// GameObject.Find returns null when no active object has this name, and the
			// GetComponent call then throws.
			Control = GameObject.Find("Camera Dialog").GetComponent<DialogControl>();
		}
		
		Control.Start(dialog, owner);
	}
	
	public static void Start(BaseFeeder feeder){
		if (Control == null){
			Control = GameObject.Find("Camera Dialog").GetComponent<DialogControl>();
		}
		
		Control.Start(feeder);
	}
	
	
	public static void StartTrade(BaseCharacter owner){
		if (Control == null){
			Control = GameObject.Find("Camera Dialog").GetComponent<DialogControl>();
		}
		
		Control.StartTrade(owner);
	}
	
	/// <summary>
	/// No lookup happens here, so a NullReferenceException is thrown if the control has not been
	/// cached yet.
	/// </summary>
	public static void Finish(){
		Control.Finish();
	}
	
	public static bool IsFinished(){
		return Control.IsFinished();
	}
	
	public static Texture2D GetArrowLeftTexture(){
		// Resources.Load returns null for a missing asset, so a missing texture is looked up again
		// on every call instead of being cached.
		if (ArrowLeft == null){
			ArrowLeft = (Texture2D)Resources.Load("UI/Dialog/ArrowLeft", typeof(Texture2D));
		}
		
		return ArrowLeft;
	}
	
	public static Texture2D GetArrowRightTexture(){
		if (ArrowRight == null){
			ArrowRight = (Texture2D)Resources.Load("UI/Dialog/ArrowRight", typeof(Texture2D));
		}
		
		return ArrowRight;
	}
	
	public static Texture2D GetArrowUpTexture(){
		if (ArrowUp == null){
			ArrowUp = (Texture2D)Resources.Load("UI/Dialog/ArrowUp", typeof(Texture2D));
		}
		
		return ArrowUp;
	}
	
	public static Texture2D GetArrowDownTexture(){
		if (ArrowDown == null){
			// The down arrow comes from the asset named ArrowBottom.
			ArrowDown = (Texture2D)Resources.Load("UI/Dialog/ArrowBottom", typeof(Texture2D));
		}
		
		return ArrowDown;
	}
	
	public static Texture2D GetArrowLeftBorderTexture(){
		if (ArrowLeftBorder == null){
			ArrowLeftBorder = (Texture2D)Resources.Load("UI/Dialog/ArrowLeftBorder", typeof(Texture2D));
		}
		
		return ArrowLeftBorder;
	}
	
	public static Texture2D GetArrowRightBorderTexture(){
		if (ArrowRightBorder == null){
			ArrowRightBorder = (Texture2D)Resources.Load("UI/Dialog/ArrowRightBorder", typeof(Texture2D));
		}
		
		return ArrowRightBorder;
	}


	public static void MoveCharacterIn(DialogCharacterPositions position, GameObject parent){
		Control.MoveCharacterIn(position, parent);
	}
	
	public static void MoveCharacterOut(DialogCharacterPositions position){
		Control.MoveCharacterOut(position);
	}
	
	public static BaseCharacter GetOwner(){
		return Control.GetOwner();
	}
	
	public static DialogControl GetControl(){
		// This uses the same lookup as the Start overloads, so callers can reach the control
		// before any dialog has started.
		if (Control == null){
			Control = GameObject.Find("Camera Dialog").GetComponent<DialogControl>();
		}
		
		return Control;
	}
}
