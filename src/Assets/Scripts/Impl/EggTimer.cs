using UnityEngine;

// The little timer shown above an oven or a juicer.
// Progress 0..1 is the cooking time, 1..2 the time the result keeps heating until it burns.
public class EggTimer : MonoBehaviour
{
	public Vector3 Offset = new Vector3(0, 3, 0);
	public int Width = 48;
	public int Height = 12;
	public Color CookingColor = new Color(0.3f, 0.8f, 0.2f);
	public Color DoneColor = new Color(0.9f, 0.6f, 0.1f);
	public Color BurningColor = new Color(0.8f, 0.1f, 0.1f);
	public float PulseSpeed = 8f;

	private float Progress;
	private bool IsRunning;
	private bool IsPulsing;
	private float PulseEndTime;

	public void StartCooking()
	{
		enabled = true;
		IsRunning = true;
		IsPulsing = false;
		Progress = 0f;
	}

	public void SetProgress(float progress)
	{
		IsRunning = true;
		Progress = Mathf.Clamp(progress, 0f, 2f);
	}

	// pulses until Stop(), or for the given number of seconds
	public void StartPulsing(float duration = float.PositiveInfinity)
	{
		IsRunning = true;
		IsPulsing = true;
		PulseEndTime = GameState.Time + duration;
	}

	public void Stop()
	{
		IsRunning = false;
		IsPulsing = false;
		Progress = 0f;
		enabled = false;
	}

	private void Update()
	{
		if (IsPulsing && GameState.Time >= PulseEndTime)
		{
			Stop();
		}
	}

	private void OnGUI()
	{
		if (!IsRunning || Control.GetMainCamera() == null)
		{
			return;
		}

		Vector3 screenPosition = Control.GetMainCamera().WorldToScreenPoint(transform.position + Offset);
		if (screenPosition.z < 0)
		{
			return;
		}

		float scale = 1f;
		if (IsPulsing)
		{
			scale += (Mathf.Sin(GameState.Time * PulseSpeed) + 1f) * 0.1f;
		}

		float width = Width * scale;
		float height = Height * scale;
		Rect background = new Rect(screenPosition.x - width / 2, Screen.height - screenPosition.y - height / 2, width, height);

		GUI.color = Color.black;
		GUI.DrawTexture(background, Helper.GetSolidTexture());

		Rect inner = new Rect(background.xMin + 1, background.yMin + 1, background.width - 2, background.height - 2);
		if (Progress <= 1f)
		{
			GUI.color = CookingColor;
			GUI.DrawTexture(new Rect(inner.xMin, inner.yMin, inner.width * Progress, inner.height), Helper.GetSolidTexture());
		}
		else
		{
			// done: the bar is full and the burning part grows over it
			GUI.color = DoneColor;
			GUI.DrawTexture(inner, Helper.GetSolidTexture());
			GUI.color = BurningColor;
			GUI.DrawTexture(new Rect(inner.xMin, inner.yMin, inner.width * (Progress - 1f), inner.height), Helper.GetSolidTexture());
		}
		GUI.color = Color.white;
	}
}
