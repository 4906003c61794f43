/*
 * Floats an item icon with a plus or minus badge upward from a character or a world point, then
 * fades it out. Show reuses a recent popup for the same type and target and adds to its amount;
 * otherwise it creates a new tagged object. Each popup waits for its delay, draws for Duration
 * seconds and destroys itself.
 */
using UnityEngine;

public class ItemPopup : MonoBehaviour
{
    private int Amount = 0;
    private Vector3 Position;
    private float Delay = 0;
    private float Duration = 2.0f;
    private ItemType Type;
    private float StartTime = 0;
    private BaseCharacter Character;

    public static void Show(ItemType type, int amount, BaseCharacter character, float delay = 0)
    {
        GameObject[] itemPopups = GameObject.FindGameObjectsWithTag("ItemPopup");

        // If an existing popup already displays this do not show this one too
        foreach (GameObject go in itemPopups)
        {
            ItemPopup popup = go.GetComponent<ItemPopup>();

            // A popup can be reused only if it was started or last added to less than 0.7 s ago,
            // measured without its delay. Reusing it restarts its animation, and the new call's
            // delay is ignored.
            if (popup.GetCharacter() == character && popup.GetItemType() == type && popup.GetExistingTime() < 0.7f)
            {
                popup.AddToPopup(amount);
                return;
            }
        }

        GameObject popupGo = new GameObject("ItemPopup");
        popupGo.tag = "ItemPopup";
        ItemPopup p = popupGo.AddComponent<ItemPopup>();
        p.ShowPopup(type, amount, character, delay);
    }

    public static void Show(ItemType type, int amount, Vector3 position, float delay = 0)
    {
        GameObject[] itemPopups = GameObject.FindGameObjectsWithTag("ItemPopup");

        // If an existing popup already displays this do not show this one too
        foreach (GameObject go in itemPopups)
        {
            ItemPopup popup = go.GetComponent<ItemPopup>();

            // Positions must match as Vector3 equality, which Unity checks within a very small
            // tolerance, so popups at nearby but different points stay separate.
            if (popup.GetPosition() == position && popup.GetItemType() == type && popup.GetExistingTime() < 0.7f)
            {
                popup.AddToPopup(amount);
                return;
            }
        }

        GameObject popupGo = new GameObject("ItemPopup");
        popupGo.tag = "ItemPopup";
        ItemPopup p = popupGo.AddComponent<ItemPopup>();
        p.ShowPopup(type, amount, position, delay);
    }

    public void ShowPopup(ItemType type, int amount, BaseCharacter character, float delay)
    {
        Delay = delay;
        Character = character;
        Amount = amount;
        Type = type;
        StartTime = GameState.Time;
    }

    public void ShowPopup(ItemType type, int amount, Vector3 position, float delay)
    {
        Delay = delay;
        Position = position;
        Amount = amount;
        Type = type;
        StartTime = GameState.Time;
    }

    public void AddToPopup(int amount)
    {
        StartTime = GameState.Time;
        Amount += amount;
    }

    public ItemType GetItemType()
    {
        return Type;
    }

    public Vector3 GetPosition()
    {
        return Position;
    }

    public BaseCharacter GetCharacter()
    {
        return Character;
    }

    public float GetExistingTime()
    {
        return GameState.Time - StartTime;
    }

    void Update()
    {
        if (GameState.Time < StartTime + Delay)
        {
            return;
        }

        if (GameState.Time > StartTime + Delay + Duration)
        {
            Destroy(gameObject);
        }
    }

    void OnGUI()
    {
        if (GameState.Time < StartTime + Delay)
        {
            return;
        }

        if (Character != null)
        {
            // A character-bound popup follows the character, 5 units above it, each frame.
            Position = Character.transform.position + new Vector3(0, 5, 0);
        }

        float howFarInAnimation = (GameState.Time - StartTime - Delay) / Duration;
        // The icon rises 2 world units over the full duration.
        Vector3 pos = Position + new Vector3(0, 2, 0) * howFarInAnimation;
        Vector3 screenPos = Control.GetMainCamera().WorldToScreenPoint(pos);
        Rect screenRect = new Rect(Mathf.FloorToInt(screenPos.x - 20), Mathf.FloorToInt(Screen.height - (screenPos.y - 20)), 40, 40);

        // Alpha stays at 1 for the first three quarters of the animation, then falls to 0. At
        // 0.875 of the way through, it is 1 − (3.5 − 3) = 0.5.
        float alpha = 1 - Mathf.Clamp01(howFarInAnimation * 4 - 3);

        // The slot shows the size of the amount, and the badge drawn next shows its sign; an
        // amount of 0 gets the plus badge.
        GuiHelper.DrawItemSlot(screenRect.xMin, screenRect.yMin, Type, Mathf.Abs(Amount), false, false, string.Empty, false, -1, alpha);

        if (Amount >= 0)
        {
            GUI.DrawTexture(screenRect, Control.GetItemManager().SlotPlusTexture);
        }
        else
        {
            GUI.DrawTexture(screenRect, Control.GetItemManager().SlotMinusTexture);
        }
    }
}
