/// <summary>
/// Distinguishes three inventory selection kinds: Bag, Slot and Belt.
/// </summary>
public enum SelectedType
{
    Bag,
    Slot,
    Belt
}
