/// <summary>
/// One conversation, stored as ordered text lines revealed one at a time.
/// </summary>
[System.Serializable]
public class Dialog{
	public string[] lines;
}
