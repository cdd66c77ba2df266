/// <summary>
/// Value of a one-bit option in InfoManager's option word.
/// </summary>
public enum OptionSwitch
{
    OFF = 0,
    ON = 1
}
