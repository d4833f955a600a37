/// <summary>
/// Parameterless callback type that returns a bool.
/// </summary>
public delegate bool BoolDelegate();
