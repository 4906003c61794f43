// Render queues of the outline pass, by what is outlined.
public enum Layer
{
	Plants = 2010,
	PlantsUI = 2020
}
