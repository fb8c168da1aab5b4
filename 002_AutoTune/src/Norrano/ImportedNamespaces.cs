// Namespaces that AutoTune's files import and take nothing from: they hold no type.
namespace Norrano.StressTest.Intel
{
}

namespace Norrano.OverClock.Process
{
}

namespace Norrano.Engine.EasyTune.Misc
{
}
