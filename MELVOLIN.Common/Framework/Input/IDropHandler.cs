/*
 * Drop handlers in three layers: an untyped base that validates and extracts an object, a variant
 * typed by data-object type, and one that also returns a typed value.
 */
using System.Runtime.InteropServices.ComTypes;

namespace MELVOLIN.Common.Framework.Input
{
    public interface IDropHandler
    {
        object GetObject(object dataObject);
        bool Validate(object dataObject);
    }

    public interface IDropHandler<in TDataObjectType> : IDropHandler
    {
        object GetObject(TDataObjectType dataObject);
    }

    public interface IDropHandler<out T, in TDataObjectType> : IDropHandler<TDataObjectType>
    {
        T GetValue(TDataObjectType dataObject);
    }
}
