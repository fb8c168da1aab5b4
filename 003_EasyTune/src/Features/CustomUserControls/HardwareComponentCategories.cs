/*
 * Names the hardware groups, numbered 0 to 4 in declaration order.
 */
using System;



namespace EasyTune.Features.CustomUserControls
{
    public enum HardwareComponentCategories
    {
        Motherboard, Processor, Memory, GraphicsCard, IntegratedGraphics
    }
}
