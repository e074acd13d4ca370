/*
 * Stand-in for Oracle's client (Oracle.DataAccess.Types) that runs on PostgreSQL through Npgsql:
 * the Oracle date, timestamp and string types that Format.ObjectToDateTime reads, each holding
 * its value.
 */
using System;

namespace Oracle.DataAccess.Types
{
    public struct OracleDate
    {
        public OracleDate(DateTime value) { Value = value; }
        public DateTime Value { get; }
    }

    public struct OracleTimeStamp
    {
        public OracleTimeStamp(DateTime value) { Value = value; }
        public DateTime Value { get; }
    }

    public struct OracleTimeStampLTZ
    {
        public OracleTimeStampLTZ(DateTime value) { Value = value; }
        public DateTime Value { get; }
    }

    public struct OracleTimeStampTZ
    {
        public OracleTimeStampTZ(DateTime value) { Value = value; }
        public DateTime Value { get; }
    }

    public struct OracleString
    {
        public OracleString(string value) { Value = value; }
        public string Value { get; }
    }
}
