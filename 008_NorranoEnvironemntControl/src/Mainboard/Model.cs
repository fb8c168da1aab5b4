/*
 * Enumerates mainboard model identifiers with consecutive values 0 to 16 in declaration order, so
 * inserting a member mid-list shifts every later value.
 */
using Norrano.EnvironemntControl.Processor;

namespace Norrano.EnvironemntControl.Mainboard
{
    enum Model
    {
        G1SNIPER3 = 0,
        G1SNIPER3S = 1,
        Z77XD3H = 2,
        Z77UD5H = 3,
        Z77XUD3H = 4,
        H77MD3H = 5,
        Z77MXD3H = 6,
        Z77MD3H = 7,
        B75D3V = 8,
        P75D3 = 9,
        P75MD3H = 10,
        B75MD3V = 11,
        Q77MD2H = 12,
        Z77D3H = 13,
        H77D3H = 14,
        Z77DS3H = 15,
        H77DS3H = 16
    }
}
