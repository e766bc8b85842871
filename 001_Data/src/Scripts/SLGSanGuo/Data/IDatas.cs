/*
 * Lets code read or replace a data asset's row list generically.
 */
using System.Collections.Generic;

namespace SLGSanGuo.DataClass
{
    public interface IDatas<TData>
    {
		List<TData> List { get; set; }
	}
}
