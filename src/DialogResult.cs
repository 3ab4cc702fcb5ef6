/// <summary>
/// Dialog outcomes, and the callback that reports which one the user chose.
/// </summary>
public enum DialogResult
{
    Positive,
    Negative,
    Cancel
}

public delegate void DialogHandler(DialogResult result);
