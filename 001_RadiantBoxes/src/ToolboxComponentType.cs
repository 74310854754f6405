/*
 * Groups the kinds of toolbox components, starting with Movement at 0.
 */
namespace Radiant.Boxes
{
    public enum ToolboxComponentType
    {
        Movement = 0,
        ControlFlow = 1,
        Conditionals = 2,
    }
}
