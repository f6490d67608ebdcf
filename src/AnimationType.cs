/// <summary>
/// Enumerates transition styles: transparent, four slide directions, or custom.
/// </summary>
public enum AnimationType
{
	Transparent,
	SlideRight,
	SlideLeft,
	SlideTop,
	SlideBottom,
	Custom
}
