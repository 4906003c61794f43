/*
 * Runs a health-based fight between two characters, with an on-screen health display and, when the
 * player is Fighter, a punch-bar timing game. StartFight has to run first, because it sets health,
 * strength and attack timing, pauses both task queues, places the fighters and spawns particles.
 * Each frame, Update drives the punch bar and the Attacks list in player fights and resolves timed
 * blows in other fights. OnGUI computes the screen anchors that the next Update reads, and draws
 * the bars. When a fighter's health reaches zero, OnFightFinished restores both characters and, if
 * the chapter agrees, removes or zombifies the loser.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightOldMinigame : MonoBehaviour
{
    private BaseCharacter Fighter;
    private BaseCharacter Fighter2;
    /// <summary>
    /// Current and starting health. The starting values stay fixed and scale the red bars in
    /// DrawRedHealthBars.
    /// </summary>
    private float FighterHealth;
    private float FighterMaxHealth;
    private float Fighter2Health;
    private float Fighter2MaxHealth;

    private float MinAttackTime;
    private float MaxAttackTime;

    private GameObject FightParticles;
    private bool IsFinished;

    private string LastFighter2Animation;
    private string LastFighterAnimation;

    public Texture2D BackgroundTexture;
    public Texture2D PunchBarTexture;
    public Texture2D PunchBarAttackTexture;

    private Vector3 FightPosition; // world space
    private Vector3 FightGroundScreenPosition;
    private Vector3 FightHoverScreenPosition;

    private float StartTime;
    private float NextAttackTime;

    private GUIStyle NameLabel;
    private GUIStyle NameShadowLabel;

    public enum Winner
    {
        Random,
        Fighter1,
        Fighter2
    }

    private Winner FightWinner;

    /// <summary>
    /// Screen-space state of the punch-bar game. PunchBarTop and PunchBarLeft come from the hover
    /// point that OnGUI computed on its previous pass.
    /// </summary>
    private float ZonePosition;
    private float PunchPosition;
    private float PunchBarTop;
    private float PunchBarLeft;
    private float MouseProximityAlpha;
    private float ZoneProgress;
    private List<BaseAttack> Attacks = new List<BaseAttack>();
    /// <summary>
    /// Damage each fighter deals per blow. StartFight replaces these with the character's Strength
    /// or a weapon value.
    /// </summary>
    private float FighterStrength = 1f;
    private float Fighter2Strength = 1f;
    private Color BarOverlayColor = new Color(0.945098039f, 0.250980392f, 0f);

    /// <summary>
    /// Zone height, zone speed and reload time tighten with every hit and return to these starting
    /// values through ResetPunchBarData on a miss.
    /// </summary>
    private float ZoneHeight = 32f;

    /// <summary>
    /// Starts at negative infinity so that the reload check never blocks the first click.
    /// </summary>
    private float LastPlayerPunchTime = float.NegativeInfinity;
    private float ZoneProgressModifier = 1f;
    private float PunchReloadTime = 1f;

    public FightOldMinigame()
    {
    }

    public static void Start(BaseCharacter fighter, BaseCharacter fighter2, float fighterHealth = 6f, float fighter2Health = 6f, Winner winner = Winner.Random)
    {
        if (fighter.IsFighting != null || fighter2.IsFighting != null)
            return;

        if (fighter2 == Control.GetPlayer())
        {
            BaseCharacter temp = fighter;
            fighter = fighter2;
            fighter2 = temp;
        }

        float minAttackTime = 3.5f;
        float maxAttackTime = 6f;

        Control.GetStoryteller().CurrentChapter.GetFightAttackTimes(fighter, fighter2, ref minAttackTime, ref maxAttackTime);
    }

    public void StartFight(BaseCharacter fighter, BaseCharacter fighter2, float fighterHealth, float fighter2Health, float minAttackTime, float maxAttackTime, Winner winner)
    {
        // Punch-bar difficulty is reset first, and the first timed blow falls 1.5 seconds after
        // the start.
        ResetPunchBarData();

        StartTime = GameState.Time;
        NextAttackTime = StartTime + 1.5f;

        Fighter = fighter;
        Fighter2 = fighter2;
        FighterHealth = fighterHealth;
        FighterMaxHealth = fighterHealth;
        Fighter2Health = fighter2Health;
        Fighter2MaxHealth = fighter2Health;
        FightWinner = winner;

        FighterStrength = fighter.Strength;
        Fighter2Strength = fighter2.Strength;

        MinAttackTime = minAttackTime;
        MaxAttackTime = maxAttackTime;

        // A stunned fighter starts with half health, but its max health is not halved. With 6
        // health, the bar therefore starts at 3 of 6 and the red overlay already covers half its
        // width.
        if (Fighter.GetIsStunned())
            FighterHealth *= 0.5f;
        if (Fighter2.GetIsStunned())
            Fighter2Health *= 0.5f;

        Fighter.GetComponent<TaskQueue>().SetIsPerforming(false);
        Fighter.transform.LookAt(Fighter2.transform);
        // The animation playing before the fight is saved so that OnFightFinished can restore it.
        LastFighterAnimation = Fighter.GetLastAnimationPlayed();
        Fighter.PlayAnimation("fight", 0.1f);
        Fighter.StopCarryAnimation(0.2f);

        Fighter2.GetComponent<TaskQueue>().SetIsPerforming(false);
        Fighter2.transform.LookAt(Fighter.transform);
        LastFighter2Animation = Fighter2.GetLastAnimationPlayed();
        Fighter2.PlayAnimation("fight", 0.1f);

        FightPosition = (Fighter2.transform.position + Fighter.transform.position) * 0.5f;
        transform.position = FightPosition;

        Vector3 dist = Fighter2.transform.position - Fighter.transform.position;
        dist.Normalize();
        dist *= 0.55f;
        Fighter.transform.position = FightPosition - dist;
        Fighter2.transform.position = FightPosition + dist;

        DebugUtil.Log();

        FightParticles = (GameObject)GameObject.Instantiate(Control.GetPrefabManager().FightParticles, FightPosition, Quaternion.identity);

        // The weapon checks run after Strength is copied and overwrite it. A level 1 tool gives
        // 1.2 and a level 2 tool gives 2, whatever the character's own Strength.
        if (IsWeaponLevel1(Fighter.ObjectInHand))
            FighterStrength = 1.2f;
        if (IsWeaponLevel2(Fighter.ObjectInHand))
            FighterStrength = 2f;

        if (IsWeaponLevel1(Fighter2.ObjectInHand))
            Fighter2Strength = 1.2f;
        if (IsWeaponLevel2(Fighter2.ObjectInHand))
            Fighter2Strength = 2f;
    }

    private void Update()
    {
        // Only player fights run the punch bar and the Attacks list, while UpdateFight runs in
        // every fight.
        if (IsPlayerFight())
        {
            UpdatePlayerAttackInterface();
            UpdateActions();
        }

        UpdateFight();
    }

    private void UpdatePlayerAttackInterface()
    {
        // GUI y grows downward while screen y grows upward, so the hover point is flipped with
        // Screen.height. The bar top then sits half the bar height plus 20 pixels below it. The
        // halved texture sizes use integer division.
        PunchBarTop = Screen.height - FightHoverScreenPosition.y + PunchBarTexture.height / 2 + 20;
        PunchBarLeft = FightHoverScreenPosition.x - BackgroundTexture.width / 2;

        // The marker is centred on the mouse y and clamped so it stays inside the bar.
        PunchPosition = Mathf.Clamp(GuiHelper.GetMousePosition().y - PunchBarAttackTexture.height / 2, PunchBarTop, PunchBarTop + PunchBarTexture.height - PunchBarAttackTexture.height);
        ZoneProgress += Time.deltaTime * ZoneProgressModifier;
        // PingPong moves the zone down and back once every two units of ZoneProgress. For a
        // 200-pixel bar and a 32-pixel zone, the zone's top ranges from PunchBarTop to PunchBarTop
        // + 164.
        ZonePosition = PunchBarTop + (PunchBarTexture.height - 4 - ZoneHeight) * Mathf.PingPong(ZoneProgress, 1f);

        MouseProximityAlpha = 1f;
        // During reload, the alpha is 1 minus 4 times the remaining time plus the reload time
        // offset, then clamped. With a reload time of 1 and 0.5 seconds left, clamp01(0.5 * 4 - 3)
        // gives 0, which the clamp below raises to 0.3.
        if (LastPlayerPunchTime + PunchReloadTime > GameState.Time)
        {
            MouseProximityAlpha *= Mathf.Clamp01((1f - (LastPlayerPunchTime + PunchReloadTime - GameState.Time)) * 4 - 4f + PunchReloadTime);
        }

        MouseProximityAlpha = Mathf.Clamp(MouseProximityAlpha, 0.3f, 1f);

        // A click counts only when the marker alpha is at least 0.8 and the reload has fully
        // elapsed.
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            if (MouseProximityAlpha >= 0.8f)
            {
                if (LastPlayerPunchTime + PunchReloadTime < GameState.Time)
                {
                    bool hit = false;
                    // It is a hit when the marker's centre lies within the zone, widened by 5
                    // pixels on each side.
                    if (PunchPosition + PunchBarAttackTexture.height / 2 >= ZonePosition - 5 && PunchPosition + PunchBarAttackTexture.height / 2 <= ZonePosition + ZoneHeight + 5)
                    {
                        hit = true;
                        // Each hit raises zone speed by 0.08, shrinks the zone by 1 pixel down to
                        // a minimum of 10, and cuts reload by 0.1 down to a minimum of 0.4. After
                        // three hits the values are 1.24, 29 and 0.7.
                        ZoneProgressModifier += 0.08f;
                        ZoneHeight = Mathf.Clamp(ZoneHeight - 1f, 10f, float.PositiveInfinity);
                        PunchReloadTime = Mathf.Clamp(PunchReloadTime - 0.1f, 0.4f, float.PositiveInfinity);
                    }
                    else
                        ResetPunchBarData();

                    LastPlayerPunchTime = GameState.Time;

                    // A hit divides the wait before the next timed blow by 3.5, so a 5-second roll
                    // becomes about 1.43 seconds.
                    float secsUntilNextAttack = Random.Range(MinAttackTime, MaxAttackTime);
                    if (hit)
                        secsUntilNextAttack /= 3.5f;
                    NextAttackTime = GameState.Time + secsUntilNextAttack;

                    Control.GetAudio().GetOneShotManager().PlayToolSwoosh(transform.position);
                }
            }
        }
    }

    private void ResetPunchBarData()
    {
        ZoneProgressModifier = 1f;
        ZoneHeight = 32f;
        PunchReloadTime = 1f;
    }

    /// <summary>
	/// This function is called after all Update functions have been called.
	/// </summary>
	void LateUpdate()
	{
        if (IsPlayerFight())
        {
            // Eat mouse down
            GameState.MouseDownUsed();
        }
	}

    private void UpdateFight()
    {
        // In a player fight, a timed blow only plays a swoosh and reschedules 1.2 to 3 seconds
        // later, so damage comes from the Attacks list through OnSuccessfulAttack. An NPC fight
        // resolves a blow and reschedules 0.7 to 2 seconds later.
        if (GameState.Time > NextAttackTime)
        {
            if (IsPlayerFight())
            {
                Control.GetAudio().GetOneShotManager().PlayToolSwoosh(transform.position);

                NextAttackTime = GameState.Time + Random.Range(1.2f, 3f);
            }
            else
            {
                UpdateNpcFight();
                NextAttackTime = GameState.Time + Random.Range(0.7f, 2f);
            }
        }
    }

    private void UpdateNpcFight()
    {
        // doHit means Fighter takes the blow. A fixed winner never receives a fatal blow: for
        // example, with Fighter1 as winner, 1.2 health and an opposing strength of 2, the blow is
        // turned onto Fighter2. A Random winner gets no such adjustment.
        bool doHit = Random.Range(0f, 1f) < 0.5f;

        if (doHit && FightWinner == Winner.Fighter1 && FighterHealth <= Fighter2Strength)
            doHit = false;
        if (!doHit && FightWinner == Winner.Fighter2 && Fighter2Health <= FighterStrength)
            doHit = true;

        if(doHit)
        {
            FighterHealth -= Fighter2Strength;
            if (FighterHealth <= 0f)
            {
                FighterHealth = 0f;
                OnFightFinished();
            }
        }
        else
        {
            Fighter2Health -= FighterStrength;
            if (Fighter2Health <= 0f)
            {
                Fighter2Health = 0f;
                OnFightFinished();
            }
        }
    }

    public BaseCharacter GetFighter()
    { return Fighter; }

    public BaseCharacter GetFighter2()
    { return Fighter2; }

    private bool IsPlayerFight()
    { return Fighter == Control.GetPlayer(); }

    private BaseCharacter GetRandomFighter()
    {
        if (Random.Range(0f, 1f) < 0.5f)
            return Fighter;
        else
            return Fighter2;
    }

    private void UpdateActions()
    {
        // Any two alive attacks aimed at different targets whose offsets are within 45 pixels
        // horizontally and 35 vertically cancel each other with a thud. When i equals i2 the
        // target is the same, so the pair is skipped.
        for (int i = 0; i < Attacks.Count; i++)
        {
            for (int i2 = 0; i2 < Attacks.Count; i2++)
            {
                if (Attacks[i].GetIsAlive() && Attacks[i2].GetIsAlive())
                {
                    if (Attacks[i].GetTarget() != Attacks[i2].GetTarget())
                    {
                        if (Mathf.Abs(Attacks[i].GetOffsetFromCenter().x - Attacks[i2].GetOffsetFromCenter().x) < 45f)
                        {
                            if (Mathf.Abs(Attacks[i].GetOffsetFromCenter().y - Attacks[i2].GetOffsetFromCenter().y) < 35f)
                            {
                                Attacks[i].OnDie();
                                Attacks[i2].OnDie();

                                Control.GetAudio().GetOneShotManager().PlayThud(transform.position);
                            }
                        }
                    }
                }
            }

            // After updating, an attack leaves the list in two cases: when it is dead and fully
            // faded, or when its progress reaches 1, in which case it lands on its target first.
            // Decrementing i after RemoveAt keeps the next element from being skipped.
            Attacks[i].Update();

            if (!Attacks[i].GetIsAlive() && Attacks[i].GetDyingAlpha() == 0f)
            {
                Attacks.RemoveAt(i);
                --i;
            }
            else if (Attacks[i].GetProgress() >= 1f)
            {
                OnSuccessfulAttack(Attacks[i].GetTarget());

                Attacks.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// A null hand counts as no weapon, and only the four level 1 tools qualify.
    /// </summary>
    private bool IsWeaponLevel1(HandHeldObject handHeldObject)
    {
        if (handHeldObject == null)
            return false;
        return handHeldObject.ItemType == ItemType.ToolLevel1Pickaxe || handHeldObject.ItemType == ItemType.ToolLevel1Hoe
            || handHeldObject.ItemType == ItemType.ToolLevel1Watering || handHeldObject.ItemType == ItemType.ToolLevel1Axe;
    }

    private bool IsWeaponLevel2(HandHeldObject handHeldObject)
    {
        if (handHeldObject == null)
            return false;
        return handHeldObject.ItemType == ItemType.ToolLevel2Pickaxe || handHeldObject.ItemType == ItemType.ToolLevel2Hoe
            || handHeldObject.ItemType == ItemType.ToolLevel2Watering || handHeldObject.ItemType == ItemType.ToolLevel2Axe;
    }

	/// <summary>
	/// Zeroing the loser's health is what the outcome methods read to tell who won.
	/// </summary>
	public void ForceWin(BaseCharacter winner)
	{
		if (winner == Fighter)
		{
			Fighter2Health = 0f;
			OnFightFinished();
		}
		else if (winner == Fighter2)
		{
			FighterHealth = 0f;
			OnFightFinished();
		}
		else
			Debug.LogWarning("Forcing a win for " + winner.name + " in a fight he isn't in");
	}

	public BaseCharacter GetOpponent(BaseCharacter character)
	{
		if (character == Fighter)
			return Fighter2;
		else if (character == Fighter2)
			return Fighter;
		else
		{
			Debug.LogWarning("Trying to get the opponent of " + character.name + " in a fight he isn't in");
			return null;
		}
	}

    private void OnFightFinished()
    {
        // Repeated calls return here. This happens, for example, when a blow lands before the
        // deferred Destroy runs.
        if (IsFinished)
            return;

        IsFinished = true;

        Fighter.GetComponent<TaskQueue>().SetIsPerforming(true);
        Fighter.IsFighting = null;
        // Each fighter's pre-fight animation is restored, then replaced by idle if no tasks are
        // queued.
        Fighter.StunRecover(0f);
        Fighter.PlayAnimation(LastFighterAnimation, 0.1f);
        Fighter.StartCarryAnimation(0.2f);
        if (Fighter.GetTaskQueue().GetNumberOfChildren() == 0)
            Fighter.PlayAnimation("idle", 0.1f);

        Fighter2.GetComponent<TaskQueue>().SetIsPerforming(true);
        Fighter2.IsFighting = null;
        Fighter2.StunRecover(0f);
        Fighter2.PlayAnimation(LastFighter2Animation, 0.1f);
        Fighter2.StartCarryAnimation(0.2f);
        if (Fighter2.GetTaskQueue().GetNumberOfChildren() == 0)
            Fighter2.PlayAnimation("idle", 0.1f);

        bool doContinue = Control.GetStoryteller().CurrentChapter.OnFightFinished(Fighter, Fighter2);

        // The chapter is told about every finish, and the loser is removed only when the chapter
        // returns true.
        if (doContinue)
        {
            if (Fighter.tag == "Player")
                OnPlayerFightFinished();
            else
                OnNpcFightFinished();
        }

        FightParticles.GetComponent<ParticleDestroyer>().StopEmittingAndDestroy(3f);
        FightParticles = null;

        Destroy(gameObject);
    }

    private void OnPlayerFightFinished()
    {
        // Every path into OnFightFinished zeroes one fighter's health first, so a zero here means
        // the player lost.
        if (FighterHealth == 0f)
        {
            // Player loses
        }
        else
        {
            // Player wins
            Destroy(Fighter2.gameObject);
        }
    }

    private void OnNpcFightFinished()
    {
        // A losing Fighter is replaced by a zombified copy at its position, and a losing Fighter2
        // is destroyed.
        if (FighterHealth == 0f)
        {
            // Fighter1 loses
            GameObject zombieCharacter = Control.GetCharacterManager().CreateZombifiedCharacter(Fighter);
            zombieCharacter.transform.position = Fighter.transform.position;
            Destroy(Fighter.gameObject);
        }
        else
        {
            // Fighter1 wins
            Destroy(Fighter2.gameObject);
        }
    }

    public void OnAttackClicked(BaseCharacter target)
    {
        if (!IsPlayerFight())
            return;
    }

    /// <summary>
    /// A target equal to Fighter takes Fighter2's strength as damage, and any other target is
    /// treated as Fighter2. Health stops at zero, which ends the fight.
    /// </summary>
    public void OnSuccessfulAttack(BaseCharacter target)
    {
        if (!IsPlayerFight())
            return;

        Control.GetAudio().GetOneShotManager().PlayFightHit(transform.position);

        if (target == Fighter)
        {
            FighterHealth -= Fighter2Strength;
            if (FighterHealth <= 0f)
            {
                FighterHealth = 0f;
                OnFightFinished();
            }
        }
        else
        {
            Fighter2Health -= FighterStrength;
            if (Fighter2Health <= 0f)
            {
                Fighter2Health = 0f;
                OnFightFinished();
            }
        }
    }

    private void OnGUI()
    {
        // Nothing is drawn outside Normal and Dialogue modes. A player fight sets GUI.depth to -1
        // so it draws above GUI elements with higher depth.
        if (GameState.Mode != GameMode.Normal && GameState.Mode != GameMode.Dialogue)
            return;

        if (IsPlayerFight())
            GUI.depth = -1;

        // The anchors sit 2 and 5 units above the fight midpoint and are recomputed on every GUI
        // pass.
        FightGroundScreenPosition = Control.GetMainCamera().WorldToScreenPoint(FightPosition + Vector3.up * 2f);
        FightHoverScreenPosition = Control.GetMainCamera().WorldToScreenPoint(FightPosition + Vector3.up * 5f);

        InitStyles();

        DrawHealthBar();
        if (IsPlayerFight())
        {
            DrawPunchBar();
            DrawActions();
        }
    }

    private void DrawPunchBar()
    {
        // The bar fades in during the second second of the fight, so 1.5 seconds after the start
        // its alpha is 0.5.
        float fightProgress = Mathf.Clamp01((GameState.Time - StartTime - 1f) / 1f);
        Rect barRect = new Rect(PunchBarLeft, PunchBarTop, PunchBarTexture.width, PunchBarTexture.height);

        GUI.color = new Color(1f, 1f, 1f, fightProgress);
        GUI.DrawTexture(barRect, PunchBarTexture);

        GUI.color = new Color(BarOverlayColor.r, BarOverlayColor.g, BarOverlayColor.b, fightProgress);
        // The zone is drawn 2 pixels inside the bar's left edge and is 24 pixels wide.
        Rect zoneDrawRect = new Rect(barRect.xMin + 2, ZonePosition, 24, ZoneHeight);
        GUI.DrawTexture(zoneDrawRect, Helper.GetSolidTexture());

        // The marker's alpha also carries the reload dimming from MouseProximityAlpha.
        GUI.color = new Color(1f, 1f, 1f, fightProgress * MouseProximityAlpha);
        Rect punchRect = new Rect(barRect.xMin - 2, PunchPosition, PunchBarAttackTexture.width, PunchBarAttackTexture.height);
        GUI.DrawTexture(punchRect, PunchBarAttackTexture);
    }

    private void DrawActions()
    {
        foreach (BaseAttack attack in Attacks)
            attack.Draw(new Vector3(PunchBarLeft + BackgroundTexture.width / 2, PunchBarTop, 0f));
    }

	private void InitStyles()
	{
		// The styles are built on the first GUI pass and reused afterwards. GUIStyle("label")
		// reads the current GUI skin, which is only available inside OnGUI.
		if (NameLabel == null)
		{
			NameLabel = new GUIStyle("label");
			NameLabel.fontSize = 25;
			NameLabel.font = Styles.GetFontComic();
			NameLabel.normal.textColor = new Color(238f / 255f, 173f / 255f, 17f / 255f);

			NameShadowLabel = new GUIStyle(NameLabel);
			NameShadowLabel.normal.textColor = new Color(31 / 255f, 21 / 255f, 0.18888889f);
		}
	}

    private void DrawHealthBar()
    {
        // The health display fades in over the first second while sliding up from the ground
        // anchor to the hover anchor.
        float fightProgress = Mathf.Clamp01((GameState.Time - StartTime) / 1f);

        Rect drawRect = GetDrawRect(fightProgress);

        DrawBackground(drawRect, fightProgress);
        DrawFighterNames(drawRect);
        DrawRedHealthBars(drawRect);
    }

    private Rect GetDrawRect(float fightProgress)
    {
        Vector3 drawPosScreenSpace = Vector3.Lerp(FightGroundScreenPosition, FightHoverScreenPosition, fightProgress);
        // The rect's top edge sits half the background height below the flipped anchor point.
        return new Rect(drawPosScreenSpace.x - BackgroundTexture.width / 2,
            Screen.height - drawPosScreenSpace.y + BackgroundTexture.height / 2, BackgroundTexture.width, BackgroundTexture.height);
    }

    private void DrawBackground(Rect drawRect, float alpha)
    {
        GUI.color = new Color(1f, 1f, 1f, alpha);
        GUI.DrawTexture(drawRect, BackgroundTexture);
    }

    private void DrawFighterNames(Rect drawRect)
    {
		// Alignment is reset on the shared styles every call, putting Fighter's name on the left
		// and Fighter2's name on the right of the same rect. Each shadow is drawn first, 1 pixel
		// right of and 2 pixels below its label.
		NameLabel.alignment = TextAnchor.UpperLeft;
		NameShadowLabel.alignment = TextAnchor.UpperLeft;

		Rect nameDrawRect = new Rect(drawRect.xMin, drawRect.yMax - 5f, drawRect.width, 40f);
		GUI.Label(nameDrawRect, Fighter.name, NameShadowLabel);
		nameDrawRect = new Rect(drawRect.xMin - 1f, drawRect.yMax - 7f, drawRect.width, 40f);
		GUI.Label(nameDrawRect, Fighter.name, NameLabel);

        NameLabel.alignment = TextAnchor.UpperRight;
        NameShadowLabel.alignment = TextAnchor.UpperRight;

        nameDrawRect = new Rect(drawRect.xMin, drawRect.yMax - 5f, drawRect.width, 40f);
        GUI.Label(nameDrawRect, Fighter2.name, NameShadowLabel);
        nameDrawRect = new Rect(drawRect.xMin - 1f, drawRect.yMax - 7f, drawRect.width, 40f);
        GUI.Label(nameDrawRect, Fighter2.name, NameLabel);
    }

    private void DrawRedHealthBars(Rect drawRect)
    {
        GUI.color = BarOverlayColor;

        // The red overlay covers the lost share of 107 pixels, growing from the left for Fighter
        // and from the right for Fighter2. At 3 of 6 health it is 53.5 pixels wide.
        float fighterWidth = 107 * (1f - (FighterHealth / FighterMaxHealth));
		GUI.DrawTexture(new Rect(drawRect.xMin + 2, drawRect.yMin + 8, fighterWidth, 16f), Helper.GetSolidTexture());

        fighterWidth = 107 * (1f - (Fighter2Health / Fighter2MaxHealth));
        GUI.DrawTexture(new Rect(drawRect.xMax - 2 - fighterWidth, drawRect.yMin + 8, fighterWidth, 16f), Helper.GetSolidTexture());
    }
}
