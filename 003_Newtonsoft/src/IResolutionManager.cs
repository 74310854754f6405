using Radiant.Boxes;
using Radiant.Core;
using Radiant.Boxes.Parser;

public interface IResolutionManager
{
    /// <summary>
    /// Two calls switch between a reduced resolution and the full one, with no arguments.
    /// </summary>
    void DownScaleResolution();
    void SetFullResolution();
}
