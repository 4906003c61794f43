/*
 * Controls a watering can's spray particles and water meter, and saves how much water it holds.
 * Starting to water turns the spray on after a short delay, and stopping cancels it. The meter is
 * drawn above the player while the can is held, or above the can while the mouse is over it.
 */
using UnityEngine;

public class WateringCan : Serializable
{
    public int MaximumTank = 0;
    public int CurrentTank = 0;
    public float Efficiency;
    private ParticleSystem Particles;

    private bool IsMouseOver = false;

    private Texture2D Humidity;
    private Texture2D HumidityOverlay;

    void Start()
    {
        Particles = transform.Find("Particle System").GetComponent<ParticleSystem>();

        Humidity = (Texture2D)Resources.Load("UI/Plants/Humidity");
        HumidityOverlay = (Texture2D)Resources.Load("UI/Plants/HumidityOverlay");
    }

    public void OnWateringStart()
    {
        Invoke("EnableEmission", 0.4f);
    }

    private void EnableEmission()
    {
        Particles.enableEmission = true;
    }

    public void OnWateringStop()
    {
        // This drops an EnableEmission still pending from a start less than 0.4 s earlier, so the
        // spray cannot come on after watering has stopped.
        CancelInvoke();
        Particles.enableEmission = false;
    }

    private void OnMouseEnter()
    {
        IsMouseOver = true;
    }

    private void OnMouseExit()
    {
        IsMouseOver = false;
    }

    private void OnGUI()
    {
        if (Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.gameObject == gameObject)
        {
            DrawWaterMeter(Control.GetPlayer().transform.position + new Vector3(0, 4, 0));   
        }
        else if (IsMouseOver)
        {
            DrawWaterMeter(transform.position + new Vector3(0, 1, 0));        
        }
    }

    private void DrawWaterMeter(Vector3 position)
    { 
        Vector3 screenPos = Control.GetMainCamera().WorldToScreenPoint(position);
        // Shifting by half the 64-pixel bar width centres it. The y flip below is needed because
        // screen points count up from the bottom, while GUI rects count down from the top.
        screenPos.x -= 32;

        // For example, 3 of 10 units gives a bar filled to 0.3.
        float percentage = CurrentTank * 1.0f / MaximumTank;
        Helper.DrawProgressBar(new Rect(screenPos.x, Screen.height - screenPos.y, 64, 32), Humidity, HumidityOverlay, percentage, 9);
    }

    public override string GetSerializationName()
    {
        return "WateringCan";
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        // Only the fill level is saved; MaximumTank and Efficiency keep the values the component
        // already has when it is loaded.
        writer.Write("CurrentTank", CurrentTank);
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        CurrentTank = reader.ReadInt("CurrentTank");
    }
}
