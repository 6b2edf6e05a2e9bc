/*
 * Disposable scope tied to the ISupportEditScope owner that began it.
 */
using System;

namespace MELVOLIN.Common.Framework.Undo
{
    public interface IEditScope : IDisposable
    {
        ISupportEditScope Owner { get; }
    }
}
