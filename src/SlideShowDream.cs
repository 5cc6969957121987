namespace PorcupineCat;

/// <summary>
/// Slide-show dream; the plug-in only constructs this, and nothing is shown yet.
/// </summary>
public class SlideShowDream
{
}
