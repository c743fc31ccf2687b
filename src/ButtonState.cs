/// <summary>
/// Four button states; their declared order gives them the int values 0 to 3.
/// </summary>
public enum ButtonState
{
	inactive,
	active,
	released,
	pressed
}
