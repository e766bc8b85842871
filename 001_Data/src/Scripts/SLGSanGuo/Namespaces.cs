// Namespaces that using lines name (Constant: SLGSanGuo.Data; Hero: SLGSanGuo.Citys) but from which no
// script uses a type.
namespace SLGSanGuo.Data
{
}

namespace SLGSanGuo.Citys
{
}
