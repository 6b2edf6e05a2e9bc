/*
 * Builds a SqlParameter, adding a leading @ to the name when it is missing, so "Id" becomes "@Id".
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace MELVOLIN.Common.Data
{
    public static class SqlHelper
    {
        public static SqlParameter CreateParameter(string parameterName, SqlDbType dbType, object Value)
        {
            parameterName = parameterName.StartsWith("@") ? parameterName : string.Format("@{0}", parameterName);

            var param = new SqlParameter(parameterName, dbType);
            switch (dbType)
            {
                case SqlDbType.BigInt:
                case SqlDbType.DateTime:
                case SqlDbType.Decimal:
                case SqlDbType.Int:
                case SqlDbType.Date:
                    // For these numeric and date types, null or a value whose text is only
                    // whitespace is sent as DBNull. Other types keep the value unchanged.
                    if (Value == null || Value.ToString().Trim() == string.Empty)
                        Value = DBNull.Value;
                    break;
                default:
                    break;
            }
            param.Value = Value;
            return param;
        }
    }
}
