// The namespace that BuildingUI's using line names; no script uses a type from it.
namespace SLGSanGuo.RechargeUtility
{
}
