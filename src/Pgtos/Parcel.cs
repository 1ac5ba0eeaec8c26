/*
 * Holds the data of one installment of a payment as plain get/set properties with no validation:
 * its number, period, due date, amount, type code, and cheque, bank or card fields. Payment keeps
 * a single instance as its CurrentParcel and refills it for each installment. It reads Type,
 * CodCmc7 and Date to classify, check and insert that installment.
 */
using System;
using System.Data.SqlClient;
using PelriTro.Common;

namespace PelriTro.Pgtos
{
    public class Parcel
    {
        /// <summary>
        /// Payment fills this from its running count. For example, the first NextParcel call
        /// formats ParcCount 0 + 1 with width argument 2.
        /// </summary>
        private string m_ParcelNum;
        private int m_Period;
        private double m_Value;
        private string m_Cambio; //valor de cambio, so e utilizado para o codPgto 10 - Cheque - Prazo
        /// <summary>
        /// Payment's IsTypeCheque, IsTypeCard and IsTypeVale compare this code against the Manager
        /// type constants.
        /// </summary>
        private string m_Type;
        private bool m_ChangeDate;
        /// <summary>
        /// Left at DateTime.MinValue until set. Payment.InsertParcela refuses to insert while it
        /// still holds that value.
        /// </summary>
        private DateTime m_Date;
        private string m_Bank;
        private string m_Agency;
        private string m_Account;
        private string m_Title;
        /// <summary>
        /// Payment.ValidTittle fails when this is null or empty.
        /// </summary>
        private string m_CodCmc7;
        private string m_AdminCard;
        private string m_Approve;

        public Parcel()
        {
            // Sets the amount to zero explicitly, the same value a new double field already has.
            Value = 0;
        }

        public string TypeDesc
        {
            // Returns the same fixed text whatever Type holds.
            get { return "N/A"; }
        }

        public DateTime Date
        {
            get { return m_Date; }
            set { m_Date = value; }
        }

        public double Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public bool ChangeDate
        {
            get { return m_ChangeDate; }
            set { m_ChangeDate = value; }
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        public string CodCmc7
        {
            get { return m_CodCmc7; }
            set { m_CodCmc7 = value; }
        }

        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string Bank
        {
            get { return m_Bank; }
            set { m_Bank = value; }
        }

        public string Agency
        {
            get { return m_Agency; }
            set { m_Agency = value; }
        }

        public string ParcelNum
        {
            get { return m_ParcelNum; }
            set { m_ParcelNum = value; }
        }

        public int Period
        {
            get { return m_Period; }
            set { m_Period = value; }
        }

        public string Account
        {
            get { return m_Account; }
            set { m_Account = value; }
        }

        public string Approve
        {
            get { return m_Approve; }
            set { m_Approve = value; }
        }

        public string Cambio
        {
            get { return m_Cambio; }
            set { m_Cambio = value; }
        }

        public string AdminCard
        {
            get { return m_AdminCard; }
            set { m_AdminCard = value; }
        }
    }
}
