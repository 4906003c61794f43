using UnityEngine;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System;

public class CharacterDesignerGui : MonoBehaviour
{
	/// <summary>
	/// Names are kept per gender; GetCurrentName and SetCurrentName pick one by which doll is
	/// current, so switching gender shows the other stored name instead of clearing it.
	/// </summary>
	public string MaleName = string.Empty;
	public string FemaleName = string.Empty;
	
	private enum AppearanceType
	{
		Hair,
		HairColor,
		FacialHair,
		FacialHairColor,
		Eyebrows,
		Eyes,
		Nose,
		Mouth,
		Jacket,
		Shirt,
		Pants,
		Shoes,
		Head,
		Face,
		Neck,
	}
	
	/// <summary>
	/// Always one of MaleCharacter or FemaleCharacter; IsFemale compares references, so any other
	/// character here would be treated as male.
	/// </summary>
	private BaseCharacter CurrentDoll;
	private BaseCharacter MaleCharacter;
	private BaseCharacter FemaleCharacter;
	/// <summary>
	/// Read only in Start for the doll position and rotation, then destroyed; later code uses the
	/// cached VisibleDollPosition.
	/// </summary>
	public GameObject DollStandin;
	private Vector3 VisibleDollPosition;
	private Vector3 InvisibleDollPosition;
	private GUIStyle ModifierLabel;
	
	/// <summary>
	/// Remembered colour (texture variation) indexes: when the Hair or FacialHair style is shifted,
	/// the new attachment gets this index so the chosen colour survives the style change.
	/// </summary>
	private int HairVariationIndex = 0;
	private int FacialHairVariationIndex = 0;
	
	/// <summary>
	/// Drag state captured on mouse press, so rotation is computed from the press point each frame
	/// rather than accumulated.
	/// </summary>
	private Vector3 MouseDownMousePosition;
	private bool IsDragging;
	private Vector3 MouseDownRotation;
	
	private Texture2D Background;
	
	/// <summary>
	/// Only a true result is cached; a false result is read again from Settings on every call.
	/// </summary>
	private bool isComingFromGameCached = false;
	private ModalDialog ConfirmToMainMenuDialog;
	
	private void Start()
	{
		Background = (Texture2D)Resources.Load("UI/Backgrounds/CharacterDesigner");
		
		VisibleDollPosition = DollStandin.transform.position;
		// The hidden doll is moved away rather than deactivated, so switching gender only swaps
		// the two positions.
		InvisibleDollPosition = VisibleDollPosition + new Vector3(0, -100, 0);
		
		GameObject DollMale = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Player, BaseCharacter.GenderType.Male);
		DollMale.transform.position = VisibleDollPosition;
		DollMale.transform.rotation = DollStandin.transform.rotation;
		DollMale.name = "Doll Male";
		Destroy(DollMale.GetComponent<MouseOverHighlight>());
		MaleCharacter = DollMale.GetComponent<BaseCharacter>();
		MaleCharacter.PlayAnimation("idle", 0.1f);
		
		GameObject DollFemale = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Player, BaseCharacter.GenderType.Female);
		DollFemale.transform.position = InvisibleDollPosition;
		DollFemale.transform.rotation = DollStandin.transform.rotation;
		DollFemale.name = "Doll Female";
		Destroy(DollFemale.GetComponent<MouseOverHighlight>());
		FemaleCharacter = DollFemale.GetComponent<BaseCharacter>();
		FemaleCharacter.PlayAnimation("idle", 0.1f);
		
		CurrentDoll = MaleCharacter;
		
		Destroy(DollStandin);
		
		// Appearance is randomized only on a fresh start. When coming from a game, OnMaleClicked
		// is not called, so both variation indexes stay 0.
		if (!IsComingFromGame())
		{
			Control.GetCharacterManager().RandomizeAppearance(MaleCharacter, CharacterManager.CharacterType.Player, false);
			Control.GetCharacterManager().RandomizeAppearance(FemaleCharacter, CharacterManager.CharacterType.Player, false);
			this.OnMaleClicked();
		}
	}
		
	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			IsDragging = true;
			MouseDownMousePosition = Input.mousePosition;
			MouseDownRotation = CurrentDoll.transform.rotation.eulerAngles;
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			IsDragging = false;
		}
		
		if (IsDragging)
		{
			// Horizontal drag maps to yaw: a full screen width turns the doll 450 degrees.
			// Example: dragging 100 px right on a 900 px wide screen subtracts 100*450/900 = 50
			// degrees from the pressed yaw.
			CurrentDoll.transform.rotation = Quaternion.Euler(MouseDownRotation.x, MouseDownRotation.y - (Input.mousePosition.x - MouseDownMousePosition.x) * 450 / Screen.width, MouseDownRotation.z);
		}
		
		// The dialog's answer is polled each frame. On Yes the main menu loads. On No the dialog
		// is destroyed and the field cleared, so a later click can open a new one.
		if (ConfirmToMainMenuDialog != null)
		{
			if (ConfirmToMainMenuDialog.GetResponse() == ModalDialog.Response.Yes)
			{
				ConfirmToMainMenuDialog.OnResponseHandeled();
				Destroy(ConfirmToMainMenuDialog.gameObject);
				LevelLoader.LoadLevel("MainMenu");
			}
			else if (ConfirmToMainMenuDialog.GetResponse() == ModalDialog.Response.No)
			{
				ConfirmToMainMenuDialog.OnResponseHandeled();
				Destroy(ConfirmToMainMenuDialog.gameObject);
				ConfirmToMainMenuDialog = null;
			}
		}
	}
	
	private bool IsComingFromGame()
	{
		if (isComingFromGameCached)
		{
			return true;
		}
		bool value = Settings.HasKey("LastScene") && Settings.GetString("LastScene", string.Empty) == "Game";
		if (value) {
			isComingFromGameCached = true;
		}
		return value;
	}
	
	private void OnGUI()
	{
		// A GUI mouse-up also ends dragging, in addition to the release check in Update.
		if (Event.current.type == EventType.MouseUp)
		{
			IsDragging = false;
		}
		
		GUI.DrawTexture(new Rect(48, (Screen.height - Background.height) / 2, Background.width, Background.height), Background);
		
		FarmGui.BeginBackgroundGroup(100, (Screen.height - Background.height) / 2 + 55, 420, Background.height, Color.white);
		
		
		// Name field and gender buttons are disabled when returning from a game; GUI.enabled is
		// turned back on right after them.
		if (IsComingFromGame())
		{
			GUI.enabled = false;
		}
		
		
		
		int top = 0;
		
		DrawNameField();
		top += 13;
		if (FarmGui.SmallButton(223, top, Language.Get("CHARACTER_MALE")))
		{
			GUIUtility.keyboardControl = 0;
			OnMaleClicked();
		}
		
		if (FarmGui.SmallButton(323, top, Language.Get("CHARACTER_FEMALE")))
		{
			GUIUtility.keyboardControl = 0;
			OnFemaleClicked();
		}
		
		GUI.enabled = true;

		top += 50;
		if (FarmGui.BigButton(38, top, Language.Get("CHARACTER_RANDOMIZE")))
		{
			OnRadomizeClicked();
		}
		
		top += 50;
		DrawAppearanceModifier(13, top, AppearanceType.Hair, Language.Get("CHARACTER_HAIR"));
		DrawAppearanceModifier(223, top, AppearanceType.HairColor, Language.Get("CHARACTER_HAIR_COLOR"));
		
		// The facial hair row is disabled for the female doll. Its colour button is also disabled
		// when no facial hair is attached.
		if (IsFemale())
		{
			GUI.enabled = false;
		}
		
		top += 50;
		DrawAppearanceModifier(13, top, AppearanceType.FacialHair, Language.Get("CHARACTER_FACIAL_HAIR"));
		
		if (CurrentDoll.GetAttachments().GetCurrentData(AttachmentPosition.FacialHair) == null)
		{
			GUI.enabled = false;
		}
		DrawAppearanceModifier(223, top, AppearanceType.FacialHairColor, Language.Get("CHARACTER_FACIAL_HAIR_COLOR"));
		
		GUI.enabled = true;
		
		top += 70;
		DrawAppearanceModifier(13, top, AppearanceType.Eyebrows, Language.Get("CHARACTER_EYEBROWS"));
		DrawAppearanceModifier(223, top, AppearanceType.Eyes, Language.Get("CHARACTER_EYES"));
		
		top += 50;
		DrawAppearanceModifier(13, top, AppearanceType.Nose, Language.Get("CHARACTER_NOSE"));
		DrawAppearanceModifier(223, top, AppearanceType.Mouth, Language.Get("CHARACTER_MOUTH"));
		
		top += 70;
		DrawAppearanceModifier(13, top, AppearanceType.Jacket, Language.Get("CHARACTER_JACKET"));
		DrawAppearanceModifier(223, top, AppearanceType.Shirt, Language.Get("CHARACTER_SHIRT"));
		
		top += 50;
		DrawAppearanceModifier(13, top, AppearanceType.Pants, Language.Get("CHARACTER_PANTS"));
		DrawAppearanceModifier(223, top, AppearanceType.Shoes, Language.Get("CHARACTER_SHOES"));
		
		top += 70;
		// The true flag adds a second pair of arrows on the right that cycles the attachment's
		// texture variations.
		DrawAppearanceModifier(13, top, AppearanceType.Head, Language.Get("CHARACTER_HEAD"), true);
		
		top += 50;
		DrawAppearanceModifier(13, top, AppearanceType.Face, Language.Get("CHARACTER_FACE"), true);
		
		top += 50;
		DrawAppearanceModifier(13, top, AppearanceType.Neck, Language.Get("CHARACTER_NECK"), true);
		
		// Start and back buttons are disabled while a level is loading.
		if (GameState.IsLoadingLevel)
		{
			GUI.enabled = false;
		}
		top += 70;
		
		if (FarmGui.BigButton(38, top, GetStartGameButtonCaption()))
		{
			OnStartGameClicked();
		}
		
		if (FarmGui.BigButton(238, top, Language.Get("CHARACTER_TO_MAIN_MENU")))
		{
			this.OnBackToMainClicked();
		}
		
		FarmGui.EndBackgroundGroup();
	}

	private string GetStartGameButtonCaption()
	{
		if (IsComingFromGame())
		{
			return Language.Get("CHARACTER_BACK_TO_GAME");
		}
		return Language.Get("CHARACTER_START_GAME");
	}

	private void DrawNameField()
	{
		string NewString = GUI.TextField(new Rect(13, 13, 190, 40), GetCurrentName(), Styles.TextFieldStyle);
		if (NewString != GetCurrentName())
		{
			// Filtering runs only after an edit and keeps letters, digits and spaces. Example:
			// typing "Ann-Marie!" stores "AnnMarie".
			NewString = Regex.Replace(NewString, "[^a-zA-Z0-9 ]", string.Empty);
			SetCurrentName(NewString);
		}
	}
	
	private bool IsFemale()
	{
		if (CurrentDoll == FemaleCharacter)
		{
			return true;
		}
		return false;
	}
	
	private string GetCurrentName()
	{
		if (IsFemale())
		{
			return FemaleName;
		}
		return MaleName;
	}
	
	private void SetCurrentName(string value)
	{
		if (IsFemale())
		{
			FemaleName = value;
		}
		else
		{
			MaleName = value;
		}
	}
	
	private void DrawAppearanceModifier(float left, float top, AppearanceType type, string text, bool textureVariationButtons = false)
	{
		if (FarmGui.SquareButton(left, top, "<"))
		{
			this.OnAppearanceChange(type, -1);
		}
		
		// The label style is built on first draw, inside OnGUI, because it is looked up from the
		// current GUI skin.
		if (ModifierLabel == null)
		{
			ModifierLabel = new GUIStyle("label");
			ModifierLabel.alignment = TextAnchor.MiddleCenter;
			ModifierLabel.normal.textColor = Color.black;
			ModifierLabel.fontSize = 16;
			ModifierLabel.font = Styles.GetFontComic();
		}
		GUI.Label(new Rect(left + 40, top, 110, 40), text, ModifierLabel);
		if (FarmGui.SquareButton(left + 150, top, ">"))
		{
			this.OnAppearanceChange(type, 1);
		}
		if (textureVariationButtons)
		{
			DrawTextureVariationAppearanceModifier(left, top, type);
		}
	}
	
	/// <summary>
	/// Draws the colour arrows 210 px to the right of the style arrows. They are disabled when
	/// there is no attachment or only one texture, and the caller's GUI.enabled is restored at the
	/// end.
	/// </summary>
	private void DrawTextureVariationAppearanceModifier(float left, float top, AppearanceType type)
	{
		bool isGuiEnabled = GUI.enabled;
		CharacterAttachmentData data = null;
		switch (type)
		{
			case AppearanceType.Head: data = this.CurrentDoll.GetAttachments().GetCurrentData(AttachmentPosition.Head); break;
			case AppearanceType.Face: data = this.CurrentDoll.GetAttachments().GetCurrentData(AttachmentPosition.Face); break;
			case AppearanceType.Neck: data = this.CurrentDoll.GetAttachments().GetCurrentData(AttachmentPosition.Neck); break;
		}
		if ((data == null) || (data.Textures.Count <= 1))
		{
			GUI.enabled = false;
		}
		else
		{
			// Shifting works on a copy that is then re-applied through AddAttachment, so the
			// doll's current data changes only through that call.
			data = (CharacterAttachmentData)data.Clone();
		}
		int shiftRight = 210;
		if (FarmGui.SquareButton(left + shiftRight, top, "<"))
		{
			this.ShiftTextureVariationIndex(-1, data);
		}
		GUI.Label(new Rect(left + 40 + shiftRight, top, 110, 40), Language.Get("CHARACTER_COLOR"), ModifierLabel);
		if (FarmGui.SquareButton(left + 150 + shiftRight, top, ">"))
		{
			this.ShiftTextureVariationIndex(1, data);
		}
		GUI.enabled = isGuiEnabled;
	}	
	
	public BaseCharacter GetMaleCharacter()
	{
		return this.MaleCharacter;
	}

	public BaseCharacter GetFemaleCharacter()
	{
		return this.FemaleCharacter;
	}
	
	/// <summary>
	/// If the male doll has no hair, HairVariationIndex keeps its previous value. With no facial
	/// hair, the beard index falls back to the hair index, so a newly chosen beard takes the hair
	/// colour.
	/// </summary>
	public void OnMaleClicked()
	{
		CurrentDoll = MaleCharacter;
		MaleCharacter.transform.position = VisibleDollPosition;
		FemaleCharacter.transform.position = InvisibleDollPosition;
		
		CharacterAttachmentData attachmentData = CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(AttachmentPosition.Hair);
		if (attachmentData != null) {
			HairVariationIndex = CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(AttachmentPosition.Hair).TextureVariationIndex;
		}
		attachmentData = CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(AttachmentPosition.FacialHair);
		if (attachmentData != null) {
			FacialHairVariationIndex = CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(AttachmentPosition.FacialHair).TextureVariationIndex;
		} else {
			FacialHairVariationIndex = HairVariationIndex;
		}
	}
	
	/// <summary>
	/// With no hair, the index resets to 0. FacialHairVariationIndex is left alone because facial
	/// hair is disabled for the female doll.
	/// </summary>
	public void OnFemaleClicked()
	{
		CurrentDoll = FemaleCharacter;
		
		MaleCharacter.transform.position = InvisibleDollPosition;
		FemaleCharacter.transform.position = VisibleDollPosition;
		
		if (CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(AttachmentPosition.Hair) != null)
		{
			HairVariationIndex = CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(AttachmentPosition.Hair).TextureVariationIndex;
		}
		else
		{
			HairVariationIndex = 0;
		}
	}
	
	
	private void OnBackToMainClicked()
	{
		ConfirmToMainMenuDialog = ModalDialog.Show(Language.Get("CHARACTER_CONFIRM_TO_MAIN"), Language.Get("CHARACTER_CONFIRM_YES"), Language.Get("CHARACTER_CONFIRM_NO"));
	}
	
	private bool IsPlayingStoryMode()
	{
		// A missing LoadChapter key counts as story mode through the default value; DifficultyMenu
		// uses the same test.
		return Settings.GetString("LoadChapter", "CHAPTER_000_SETUP") == "CHAPTER_000_SETUP";
	}
	
	/// <summary>
	/// Name and skin are stored before branching, so they are recorded even when the empty-name
	/// check then stops the start. Returning to a game skips that check.
	/// </summary>
	private void OnStartGameClicked()
	{
		GameState.PlayerName = GetCurrentName();
		PlayerSkinPreserver.Create(GetCurrentName(), this.CurrentDoll);
		if (this.IsComingFromGame())
		{
			LevelLoader.LoadSavegame("Autosave");
		}
		else if (GetCurrentName().Trim() == string.Empty)
		{	
			ModalDialog.Show(Language.Get("CHARACTER_ENTER_A_NAME"), Language.Get("CHARACTER_OK"));
		}
		else
		{
			this.GetComponent<DifficultyMenu>().Open();
		}
	}
	
	private void OnRadomizeClicked()
	{
		if (this.IsFemale())
		{
			Control.GetCharacterManager().RandomizeAppearance(FemaleCharacter, CharacterManager.CharacterType.Player, true);
		}
		else
		{
			Control.GetCharacterManager().RandomizeAppearance(MaleCharacter, CharacterManager.CharacterType.Player, true);
		}
	}
	
	/// <summary>
	/// Wraps the index in both directions. C# % keeps the dividend's sign, so with 3 textures, 0
	/// shifted by -1 gives -1 % 3 = -1, corrected to 3 + (-1) = 2. A null data means the buttons
	/// were disabled, and nothing happens.
	/// </summary>
	private void ShiftTextureVariationIndex (int indexShift, CharacterAttachmentData data)
	{
		if (data != null)
		{
			data.TextureVariationIndex = (data.TextureVariationIndex + indexShift) % data.Textures.Count;
			if (data.TextureVariationIndex < 0) data.TextureVariationIndex = data.Textures.Count + data.TextureVariationIndex;
			this.CurrentDoll.AddAttachment(data);
		}
	}
	
	private void OnAppearanceChange(AppearanceType type, int indexShift)
	{
		// Clearing keyboard control takes focus off the name field before the doll changes.
		GUIUtility.keyboardControl = 0;
		CharacterAttachmentData data = null;
		switch (type)
		{
			case AppearanceType.Hair:
				data = Control.GetCharacterManager().GetShiftedAttachment(AttachmentPosition.Hair, CurrentDoll, indexShift);
				// The new hair style keeps the colour chosen earlier instead of its own stored
				// index.
				data.TextureVariationIndex = HairVariationIndex;
				CurrentDoll.AddAttachment(data);
			break;
			case AppearanceType.HairColor:
				this.HairVariationIndex = ShiftAttachmentTextureVariationIndex(AttachmentPosition.Hair, indexShift);
			break;
			case AppearanceType.FacialHair:
				data = Control.GetCharacterManager().GetShiftedAttachment(AttachmentPosition.FacialHair, CurrentDoll, indexShift);
				data.TextureVariationIndex = FacialHairVariationIndex;
				CurrentDoll.AddAttachment(data);
			break;
			case AppearanceType.FacialHairColor:
				FacialHairVariationIndex = ShiftAttachmentTextureVariationIndex(AttachmentPosition.FacialHair, indexShift);
			break;
			case AppearanceType.Eyebrows:
				CurrentDoll.AddFaceTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Eyebrows, CurrentDoll, indexShift));
			break;
			case AppearanceType.Eyes:
				CurrentDoll.AddFaceTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Eyes, CurrentDoll, indexShift));
			break;
			case AppearanceType.Nose:
				CurrentDoll.AddFaceTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Nose, CurrentDoll, indexShift));
			break;
			case AppearanceType.Mouth:
				CurrentDoll.AddFaceTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Mouth, CurrentDoll, indexShift));
			break;
			case AppearanceType.Jacket:
				CurrentDoll.AddClothTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Jacket, CurrentDoll, indexShift));
			break;
			case AppearanceType.Shirt:
				CurrentDoll.AddClothTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Shirt, CurrentDoll, indexShift));
			break;
			case AppearanceType.Pants:
				CurrentDoll.AddClothTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Pants, CurrentDoll, indexShift));
			break;
			case AppearanceType.Shoes:
				CurrentDoll.AddClothTexture(Control.GetCharacterManager().GetShiftedTexture(CharacterTextureData.LayerType.Shoes, CurrentDoll, indexShift));
			break;
			case AppearanceType.Head:
				data = Control.GetCharacterManager().GetShiftedAttachment(AttachmentPosition.Head, CurrentDoll, indexShift);
				// Head, face and neck start at their first texture after every style change,
				// unlike hair, whose colour index is remembered.
				data.TextureVariationIndex = 0;
				CurrentDoll.AddAttachment(data);
			break;
			case AppearanceType.Face:
				data = Control.GetCharacterManager().GetShiftedAttachment(AttachmentPosition.Face, CurrentDoll, indexShift);
				data.TextureVariationIndex = 0;
				CurrentDoll.AddAttachment(data);
			break;
			case AppearanceType.Neck:
				data = Control.GetCharacterManager().GetShiftedAttachment(AttachmentPosition.Neck, CurrentDoll, indexShift);
				data.TextureVariationIndex = 0;
				CurrentDoll.AddAttachment(data);
			break;
		}
	}
	
	/// <summary>
	/// Shifts the colour of the current attachment at layer and returns the new index for the
	/// caller to remember. With no attachment it returns 0, which resets the remembered index.
	/// Example: index 0 with 4 textures shifted by -1 gives -1, corrected to 3.
	/// </summary>
	private int ShiftAttachmentTextureVariationIndex (AttachmentPosition layer, int indexShift) {
		CharacterAttachmentData data = CurrentDoll.GetVisuals().GetComponent<Attachments>().GetCurrentData(layer);
		if (data == null) {
			return 0;
		}
		data = (CharacterAttachmentData)data.Clone();

		data.TextureVariationIndex = (data.TextureVariationIndex + indexShift) % data.Textures.Count;
		if (data.TextureVariationIndex < 0) data.TextureVariationIndex = data.Textures.Count + data.TextureVariationIndex;
		
		CurrentDoll.AddAttachment(data);
		return data.TextureVariationIndex;
	}
	
}
