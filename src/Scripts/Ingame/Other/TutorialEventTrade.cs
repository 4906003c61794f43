/*
 * Shows trade hints while a dialog is running. Once the current dialog event is a trade, it draws
 * one popup chosen from the trader's seed stock and the player's coin count. It removes itself
 * when the game leaves dialog mode.
 */
using UnityEngine;

public class TutorialEventTrade : MonoBehaviour
{
    private Inventory OwnerInventory;
    private Inventory PlayerInventory;

    private TradeEventBehaviour TradeEvent;

    private void Start()
    {
        OwnerInventory = GetComponent<Inventory>();
        PlayerInventory = Control.GetPlayer().GetInventory();
    }

    private void Update()
    {
        if (GameState.Mode != GameMode.Dialog)
        {
            // Unity's Destroy takes effect after the current frame, so the rest of this Update
            // still runs once.
            GameObject.Destroy(this);
        }

        if (Dialog.GetControl().GetCurrentEvent() != null &&
            Dialog.GetControl().GetCurrentEvent().Type == DialogEventType.Trade)
        {
            TradeEvent = Dialog.GetControl().GetCurrentEvent().GetBehaviour() as TradeEventBehaviour;
        }
    }

    private void OnGUI()
    {
        // Nothing is drawn until a trade event has been seen, and once stored the event is kept.
        if (TradeEvent == null) return;

        GUI.depth = -200;
        // Hints are tried in order: seeds left with the trader, then more than 2, exactly 2 or
        // fewer than 2 coins for the player. For example, a trader out of seeds and a player with
        // 3 coins shows the coin hint.
        if (OwnerInventory.GetAmount(ItemType.PotatoSeed) > 0)
        {
            GuiHelper.DrawTextPopup(Screen.width * 0.5f + 80f, 430, Language.Get("TUTORIAL_CLICK_POTATO_SEEDS"), Styles.TutorialColor, false, false);
        }
        else if (PlayerInventory.GetAmount(ItemType.Coins) > 2)
        {
            GuiHelper.DrawTextPopup(Screen.width * 0.5f - 80f, 430, Language.Get("TUTORIAL_CLICK_COINS"), Styles.TutorialColor, false, false);
        }
        else if (PlayerInventory.GetAmount(ItemType.Coins) == 2)
        {
            GuiHelper.DrawTextPopup(Screen.width * 0.5f + 90f, 40, Language.Get("TUTORIAL_NOTICE_SCALE"), Styles.TutorialColor, false, false);
        }
        else if (PlayerInventory.GetAmount(ItemType.Coins) < 2)
        {
            GuiHelper.DrawTextPopup(Screen.width * 0.5f - 200f, 90, Language.Get("TUTORIAL_TOO_MUCH"), Styles.TutorialColor, false, false);
        }
    }
}
