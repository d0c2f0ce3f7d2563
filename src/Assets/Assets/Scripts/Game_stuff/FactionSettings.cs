/// <summary>
/// Plain data holder that pairs an isSet flag with an array of FactionRelation entries and has no
/// behavior of its own.
/// </summary>
public class FactionSettings
{
	public bool isSet;
	public FactionRelation[] factionRelation;


}
