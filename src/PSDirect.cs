// Where one car stands from another, as TrafficManager.getDirection tells it.
public enum PSDirect
{
	NULL,
	FORWARD,
	BACK,
	LEFT,
	RIGHT
}
