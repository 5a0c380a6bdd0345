/// <summary>
/// Declares no members, so a value of it is only zero or a cast number.
/// </summary>
public enum CharacterGender
{
}
