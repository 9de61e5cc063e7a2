/*
 * Two enums with explicit values: the drag axes and the gesture that starts a drag.
 */
namespace LinphoneXamarin.Entities
{
    public enum DragDirectionType { All = 0, Vertical = 1, Horizontal = 2 }
    public enum DragMode { Touch = 0, LongPress = 1 , None = 2 }

}
