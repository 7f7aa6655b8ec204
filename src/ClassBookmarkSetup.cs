/// <summary>
/// How one class bookmark shows: whether it can be chosen and which badges it carries.
/// </summary>
public class ClassBookmarkSetup
{
	public ClassBookmarkType type;

	public bool isAvailable;

	public bool hasNewCards;

	public bool hasUpgradeReady;

	public ClassBookmarkSetup(ClassBookmarkType type_, bool isAvailable_, bool hasNewCards_, bool hasUpgradeReady_)
	{
		this.type = type_;
		this.isAvailable = isAvailable_;
		this.hasNewCards = hasNewCards_;
		this.hasUpgradeReady = hasUpgradeReady_;
	}
}
