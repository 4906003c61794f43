/*
 * Keeps references to the characters that recur across chapters and creates them. Merchant,
 * Mentor, Craftsman and Researcher are built through the character manager with fixed or random
 * looks and a set position. The minions come from the storyteller's CreateNewMinion.
 * GetCharacterFromIdString maps the same string keys that BaseStoryChapter uses when saving to
 * these fields, and the getters let a following chapter take over the references.
 */
using UnityEngine;


/**
 * Introduces characters almost all chapters have in common, along with their creation and serialization process.
 */
public abstract class BaseStoryCharacters : BaseFFYLChapter
{
	protected BaseNpc	Mentor;
	protected Craftsman	Craftsman;
	protected static BaseCharacter	MinionBiker;
	protected BaseCharacter	MinionMother;
	protected BaseCharacter	MinionChild;
	protected BaseCharacter	MinionStar;
	protected BaseCharacter	Researcher;
	

	protected BaseStoryCharacters()
	{
	}

	public override BaseCharacter GetCharacterFromIdString( string id )
	{
		// Any id not listed here returns null, as does a character not yet created.
		switch ( id )
		{
			case "Merchant":		return Merchant;
			case "Mentor":			return Mentor;
			case "Craftsman":		return Craftsman;
			case "MinionBiker":		return MinionBiker;
			case "MinionMother":	return MinionMother;
			case "MinionChild":		return MinionChild;
			case "MinionStar":		return MinionStar;
			case "Researcher":		return Researcher;
			default:				return null;
		}
	}


	public Merchant GetMerchant()
	{
		return Merchant;
	}
	
	protected void CreateMerchant()
	{
		GameObject go = Control.GetCharacterManager().CreateCharacter( CharacterManager.CharacterType.Merchant, BaseCharacter.GenderType.Female );
		go.name = Language.Get( "NAME_MERCHANT" );
		Merchant = go.GetComponent<Merchant>();
		// The character is created as female, and the Gender field is also set on the component
		// directly.
		Merchant.Gender = BaseCharacter.GenderType.Female;
		Merchant.AddScrapMerchantItems();
		// Placed at (56, 0, 31) and turned 225 degrees around the vertical axis.
		Merchant.transform.position = new Vector3( 56, 0, 31 );
		Merchant.transform.rotation = Quaternion.Euler( 0, 225, 0 );
		Merchant.AddClothTexture( "Shirts\\Body_Shirt_06.png" );
		Merchant.AddClothTexture( "Pants\\Body_Hose_05.png" );
		Merchant.AddClothTexture( "Shoes\\Body_Schuhe.png" );
		Merchant.AddAttachment( "Hair\\Female\\Haare_Female_05.prefab", 2, false );
		Merchant.SetMerchantType( global::Merchant.MerchantType.ScrapMerchant );
	}
	
	
	public BaseNpc GetMentor()
	{
		return Mentor;
	}

	protected void CreateMentor()
	{
		GameObject go = Control.GetCharacterManager().CreateCharacter( CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male );
		go.name = Language.Get( "NAME_MENTOR" );
		Mentor = go.GetComponent<BaseNpc>();
		Mentor.transform.position = new Vector3( 31, 0, 53 );
		Mentor.AddClothTexture( "Shirts\\Body_Shirt_02.png" );
		Mentor.AddClothTexture( "Pants\\Body_Hose_05.png" );
		Mentor.AddClothTexture( "Shoes\\Body_Schuhe.png" );
		Mentor.AddAttachment( "Hair\\Male\\Haare_Male_05.prefab", 1, true );
		Mentor.AddAttachment( "FacialHair\\Male\\Haare_Bart_02.prefab", 1, true );
		// Looking at its own position plus Vector3.back turns the Mentor to face negative Z.
		Mentor.LookAt( Mentor.transform.position + Vector3.back );
	}


	public Craftsman GetCraftsman()
	{
		return Craftsman;
	}

	protected void CreateCraftsman()
	{
		GameObject go = Control.GetCharacterManager().CreateCharacter( CharacterManager.CharacterType.Craftsman, BaseCharacter.GenderType.Male );
		go.name = Language.Get( "NAME_CRAFTSMAN" );
		Craftsman = go.GetComponent<Craftsman>();
		// Looks are randomized using the Npc character type, even though the character was created
		// as a Craftsman.
		Control.GetCharacterManager().RandomizeAppearance( Craftsman, CharacterManager.CharacterType.Npc );
		Craftsman.transform.position = new Vector3( 56, 0, 47 );
	}


	public BaseCharacter GetMinionBiker()
	{
		return MinionBiker;
	}

	protected void CreateMinionBiker()
	{
		// Created at the origin and then moved to (66, 0, 22).
		MinionBiker = Control.GetStoryteller().CreateNewMinion( "Minion Biker", Vector3.zero, BaseCharacter.GenderType.Male );
		MinionBiker.transform.position = new Vector3( 66, 0, 22 );
		MinionBiker.AddClothTexture( "Jackets\\Body_Lederjacke.png" );
		MinionBiker.AddClothTexture( "Shirts\\Body_Shirt_04.png" );
		MinionBiker.AddClothTexture( "Pants\\Body_Hose_04.png" );
		MinionBiker.AddClothTexture( "Shoes\\Body_Schuhe.png" );
		MinionBiker.AddAttachment( "FacialHair\\Male\\Haare_Bart_02.prefab", 1, false );
		MinionBiker.LookAt( MinionBiker.transform.position + Vector3.back );
		// The Minion component stays disabled after creation; OnDishCooked still checks this
		// minion's home tent before spawning the mother.
		MinionBiker.GetComponent<Minion>().enabled = false;
	}

	public BaseCharacter GetMinionMother()
	{
		return MinionMother;
	}

	protected void CreateMinionMother()
	{
		// Created at the origin with no position, clothing or attachments set here; the same holds
		// for the child and the star.
		MinionMother = Control.GetStoryteller().CreateNewMinion( "Minion Mother", Vector3.zero, BaseCharacter.GenderType.Female );
	}

	public BaseCharacter GetMinionChild()
	{
		return MinionChild;
	}

	protected void CreateMinionChild()
	{
		MinionChild = Control.GetStoryteller().CreateNewMinion( "Minion Child", Vector3.zero, BaseCharacter.GenderType.Female );
	}

	public BaseCharacter GetMinionStar()
	{
		return MinionStar;
	}

	protected void CreateMinionStar()
	{
		MinionStar = Control.GetStoryteller().CreateNewMinion( "Minion Star", Vector3.zero, BaseCharacter.GenderType.Male );
	}


	public BaseCharacter GetResearcher()
	{
		return Researcher;
	}
	
	protected void CreateResearcher()
	{
		GameObject go = Control.GetCharacterManager().CreateCharacter( CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male );
		go.name = Language.Get( "NAME_PROFESSOR" );
		Researcher = go.GetComponent<BaseNpc>();
		// Placed at (32, 0, 52), one unit from the Mentor's spawn point at (31, 0, 53), and turned
		// to face negative X.
		Researcher.transform.position = new Vector3( 32, 0, 52 );
		Control.GetCharacterManager().RandomizeAppearance( Researcher, CharacterManager.CharacterType.Npc );
        Researcher.LookAt(Researcher.transform.position + Vector3.left);
    }
}
