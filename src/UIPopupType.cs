/// <summary>
/// What a YesNoPopUp asks, set by whoever opens it.
/// </summary>
public enum UIPopupType {
	CHAR_BUY,
	NOT_ENOUGH_RUBY
}
