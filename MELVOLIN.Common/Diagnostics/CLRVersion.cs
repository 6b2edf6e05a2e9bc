/*
 * Bit flags for runtime releases and service packs; each member is a distinct power of two, and V4
 * covers either .NET 4 profile.
 */
using System;

namespace MELVOLIN.Common.Diagnostics
{
    [Flags]
    public enum CLRVersion
    {
        None = 0,
        Net2 = 1,
        Net2ServicePack1 = 2,
        Net2ServicePack2 = 4,
        Net3 = 8,
        Net3ServicePack1 = 16,
        Net3ServicePack2 = 32,
        Net35 = 64,
        Net35ServicePack1 = 128,
        Net4Full = 256,
        Net4Client = 512,
        V4 = Net4Full | Net4Client,
    }
}
