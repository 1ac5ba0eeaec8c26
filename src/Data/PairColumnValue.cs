/*
 * Pairs a column name with a value and that value's TypeCode. The type is either given by the
 * caller or derived from the value.
 */
using System;

namespace PelriTro.Data
{
    public class PairColumnValue
    {
        private string m_Column;
        private object m_Value;
        private TypeCode m_Type;

        public PairColumnValue(string pColumn, object pValue, TypeCode pType)
        {
            this.m_Column = pColumn ;
            this.m_Value = pValue;
            this.m_Type = pType;
        }

        public PairColumnValue(string pColumn, object pValue)
        {
            this.m_Column = pColumn ;
            this.m_Value = pValue;
            // Convert.GetTypeCode gives Empty for null and Object for values that do not implement
            // IConvertible. For example, the value 5 gives Int32.
            this.m_Type = Convert.GetTypeCode(pValue);
        }
        public TypeCode Type
        {
            get{ return this.m_Type;}
            set{ this.m_Type=value;}
        }
        public object Value
        {
            get{ return this.m_Value;}
            // Setting Value does not recompute Type, so the two can drift apart.
            set{ this.m_Value=value;}
        }
        public string Column
        {
            get{ return this.m_Column;}
            set{ this.m_Column=value;}
        }
    }
}
