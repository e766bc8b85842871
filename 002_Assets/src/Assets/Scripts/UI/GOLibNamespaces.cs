// Namespaces of the GOLib library that using lines name (PortralUI: GOLib.UI, GOLib.Input; GameSystem:
// GOLib.FSM; UISystem: GOLib.Procedure) but from which no script uses a type.
namespace GOLib.UI
{
}

namespace GOLib.Input
{
}

namespace GOLib.FSM
{
}

namespace GOLib.Procedure
{
}
