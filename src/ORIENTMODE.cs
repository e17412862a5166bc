// How the player steers: by tilting, by swiping, or neither (the arrow keys of TrafficManager).
public enum ORIENTMODE
{
	TILT,
	SWIPE,
	NULL
}
