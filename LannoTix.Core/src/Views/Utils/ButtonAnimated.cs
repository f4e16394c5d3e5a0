/*
 * Button that pulses on demand: AnimateButton scales to 1.2, then back to 1, taking 100 ms each
 * way.
 */
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.Utils;

public class ButtonAnimated : Button
{
    private const int AnimationTime = 100;
    
    public async Task AnimateButton()
    {
        await this.ScaleTo(1.2, AnimationTime);
        await this.ScaleTo(1, AnimationTime);
    }
}
