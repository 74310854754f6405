/// <summary>
/// Declares a callback type that takes no parameters and returns nothing.
/// </summary>
public delegate void OnEndCallback();
