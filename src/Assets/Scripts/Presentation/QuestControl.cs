/*
 * Keeps the list of active quests and a parallel list of display entries, and draws the entries on
 * a sheet that slides down from above the top-right corner. AddQuest puts a quest in both lists.
 * RemoveQuest and ClearQuests drop quests from the active list at once but only mark their entries
 * hidden, so the entries fade out and are pruned once nearly transparent. Each frame, Update
 * refreshes entry text, fade, completion and strike progress, then eases the sheet toward a height
 * summed from the visible entries. OnGUI then draws the helper text and the sheet.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestControl : MonoBehaviour
{
	
	public Texture2D Background;
	public Texture2D[] Strikes;
	
	public GameObject TaskDoneFx;
	
	private float MovementSpeed = 3f;
	
	private float PaddingBottom = 35f;
	private float PaddingSides = 60f;
	private float TextYOffset = 25f;
	private float TextMargin = 10f;
	
	private float DrawHelperTextAlpha;
	private string HelperText;
	
	private float QuestSheetPositionY;
	private float QuestSheetTargetPositionY;
	private float PaddingTop;
	private float TextWidth;
	
	private List<BaseQuest> Quests = new List<BaseQuest>();
	private List<QuestInfo> QuestInfos = new List<QuestInfo>();
	
	private void Start()
	{
		// Text wraps within the background width minus the side padding on both edges.
		TextWidth = Background.width - PaddingSides * 2f;
	}
	
	private void Update()
	{
		UpdateQuestInfos();
		UpdateQuestSheetPositionY();
	}
	
	private void UpdateQuestInfos()
	{
		// The target restarts at zero each frame and stays zero when no entry is showing, which
		// pulls the sheet back out of view.
		QuestSheetTargetPositionY = 0;
		
		foreach (QuestInfo info in QuestInfos)
		{
			// update text
			if (info.Quest != null)
			{
				info.QuestText = info.Quest.GetDescription();
			}
			
			// update alpha
			if (info.IsShowing)
			{
				info.Alpha = Mathf.Lerp(info.Alpha, 1f, GameState.deltaTime * MovementSpeed);	
				
				// set target position
				if (QuestSheetTargetPositionY == 0)
				{
					// The first visible entry adds both paddings once, and every visible entry
					// adds its wrapped height plus the margin. With PaddingTop 0, two entries 20
					// high give 35 + 30 + 30 = 95.
					QuestSheetTargetPositionY = PaddingTop + PaddingBottom;
				}
				
				GUIContent itemName = new GUIContent(info.QuestText);
				QuestSheetTargetPositionY += Styles.QuestText.CalcHeight(itemName, TextWidth) + TextMargin;
			}
			else
			{
				info.Alpha = Mathf.Lerp(info.Alpha, 0f, GameState.deltaTime * MovementSpeed);	
			}
			
			
			
			// task done
			info.IsCompleted = info.Quest.IsConditionMet();						
			
			// update strike progress
			if (info.IsCompleted)
			{
				// The strike eases in while the quest is met and eases back out if it stops being
				// met.
				info.StrikeProgress = Mathf.Lerp(info.StrikeProgress, 1f, GameState.deltaTime * 10f);
			}
			else
			{
				info.StrikeProgress = Mathf.Lerp(info.StrikeProgress, 0f, GameState.deltaTime * 11f);
			}
		}
		
		// remove infos
		QuestInfos.RemoveAll(item => { return !item.IsShowing && item.Alpha < 0.01f; });
	}
	
	private void UpdateQuestSheetPositionY()
	{
		QuestSheetPositionY = Mathf.Lerp(QuestSheetPositionY, QuestSheetTargetPositionY, GameState.deltaTime * MovementSpeed);
	}
	
	public void AddQuest(BaseQuest quest)
	{
		quest.OnQuestAdded();
		
		Quests.Add(quest);
		
		QuestInfo info = new QuestInfo();
		info.Quest = quest;
		info.QuestText = quest.GetDescription();
		info.IsShowing = true;
		info.Alpha = 1f;
		
		QuestInfos.Add(info);
	}
	
	public void RemoveQuest(BaseQuest quest)
	{
		// Only the first matching entry is hidden, and it keeps its quest so it still updates
		// while fading.
		QuestInfo info = QuestInfos.Find(item => { return item.Quest == quest; });
		if (info != null)
		{
			info.IsShowing = false;
		}
		
		Quests.Remove(quest);
	}
	
	public bool IsActiveQuest(BaseQuest quest)
	{
		return Quests.Find(item => { return item == quest; }) != null;
	}

	public List<BaseQuest> GetActiveQuests()
	{
		// Returns the internal list itself, so changes by callers alter the active quests.
		return Quests;
	}
	
	public void ClearQuests()
	{
		foreach (QuestInfo info in QuestInfos)
		{
			info.IsShowing = false;
		}
		Quests.Clear();
	}
	
	public bool HasQuests()
	{
		return Quests.Count > 0;
	}
	
	public void CreateDoneEffect(BaseQuest quest)
	{
		
	}
	
	private void OnGUI()
	{
		if (GameState.Mode != GameMode.Normal ||
			GameState.IsDeserializing)
		{
			return;
		}
		
		DrawHelperText();
		DrawQuestSheet();
		
	}
	
	private void DrawQuestSheet()
	{
		GUI.color = Color.white;
		// The sheet's bottom edge sits at QuestSheetPositionY, 10 pixels in from the right, so it
		// rises fully off-screen when that value is zero.
		Rect canvasRect = new Rect(Screen.width - Background.width - 10, QuestSheetPositionY - Background.height, Background.width, Background.height);
		GUI.DrawTexture(canvasRect, Background);
		
		
		float offsetY = 0f;
		
		for (int i = 0; i < QuestInfos.Count; i++)
		{
			GUIContent content = new GUIContent(QuestInfos[i].QuestText);
			
			// Scaling by alpha lets a fading entry shrink so the entries stacked above it close
			// the gap.
			float textHeight = Styles.QuestText.CalcHeight(content, TextWidth) * QuestInfos[i].Alpha;
			float minWidth, maxWidth;
			Styles.QuestText.CalcMinMaxWidth(content, out minWidth, out maxWidth);
			
			// draw quest text
			Rect textRect = new Rect(canvasRect.xMin + PaddingSides, canvasRect.yMax - PaddingBottom - offsetY - TextYOffset, TextWidth, textHeight);
			GUI.color = new Color(1, 1, 1, QuestInfos[i].Alpha);
			GUI.Label(textRect, QuestInfos[i].QuestText, Styles.QuestText);
			
			// Entries stack upward from the sheet's bottom in list order.
			offsetY += (textHeight + TextMargin) * QuestInfos[i].Alpha;
			
			if (QuestInfos[i].IsCompleted)
			{
				// Strike textures cycle by index, so entry 4 with three textures uses Strikes[1].
				Texture2D strike = Strikes[i % Strikes.Length];
				Rect texCoords = new Rect(0, 0, maxWidth + 10, strike.height);
				// The strike starts 5 pixels left of the text and is centred vertically on it. It
				// widens with StrikeProgress up to the widest text width plus 10.
				Rect strikeRect = new Rect(textRect.xMin - 5, textRect.yMin + (textHeight - strike.height) * 0.5f, (maxWidth + 10) * QuestInfos[i].StrikeProgress, strike.height);
				
				GUILayout.BeginArea(strikeRect);
				GUI.DrawTexture(texCoords, strike);
				GUILayout.EndArea();
			}
		}
	}
	
	private void DrawHelperText()
	{
		bool drawAlpha = false;
		// When several quests ask for helper text, the last one wins.
		foreach (BaseQuest quest in Quests)
		{
			if (quest.DrawHelperText())
			{
				drawAlpha = true;
				HelperText = quest.GetHelperText();
			}
		}

		// Fades linearly, about three seconds end to end. HelperText is kept after requests stop
		// so the old text can fade out.
		DrawHelperTextAlpha = Mathf.MoveTowards(DrawHelperTextAlpha, drawAlpha ? 1f : 0f, Time.deltaTime * 0.33f);
		
		if (DrawHelperTextAlpha > 0f)
		{
			GUI.color = new Color(1, 1, 1, DrawHelperTextAlpha);
			float width = Screen.width / 3f;
			GUIContent helper = new GUIContent(HelperText);
			float height = Styles.IngameTextMiddleCenter.CalcHeight(helper, width);
			// Spans the middle third of the screen width, starting three quarters of the way down.
			Rect textRect = new Rect(width, Screen.height * 0.75f, width, height);
			GuiHelper.DrawSpeechBackground(textRect, GUI.color);
			
			GUI.color = new Color(0, 0, 0, DrawHelperTextAlpha);
			GUI.Label(textRect, helper, Styles.IngameTextMiddleCenter);
			GUI.color = Color.white;
		}
	}
}
