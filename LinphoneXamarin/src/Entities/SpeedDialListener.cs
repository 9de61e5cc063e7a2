/*
 * Speed-dial listener that gets the full list on content or status changes, plus a visibility flag
 * for the action component.
 */
using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    public interface SpeedDialListener
    {
        void onSpeedDialChanged(List<SpeedDial> speedDials);
        void onSpeedDialStatusChanged(List<SpeedDial> speedDials);
        void onActionComponentVisibilityChanged(bool isVisible);
    }
}
