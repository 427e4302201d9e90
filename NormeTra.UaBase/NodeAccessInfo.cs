/*
 * Turns permission descriptions into PermissionType flag sets. PermissionTypeFromString takes a
 * semicolon-separated code string and ORs in one flag for each code it recognizes.
 * PermissionTypeFromPermissionTypeDataType maps a single PermissionTypeDataType value to a single
 * flag. The two methods share no state, and in both of them several different inputs lead to the
 * same flag.
 */
using System;

namespace NormeTra.UaBase;

/// <summary>
/// Some utility functions to generate the NodeAccessInfo elements of NamespaceUri.
/// </summary>
public static class NodeAccessInfoUtils
{
    /// <summary>
    /// Reads the permissions from the NamespaceUri string.
    /// </summary>
    public static PermissionType PermissionTypeFromString(string s)
    {
        // The result starts at None, so text with no recognized codes yields None; for example
        // "R;HR" gives Readable | HistoryReadable.
        var permissions = PermissionType.None;
        // The string must not be null, because Split is called on it directly. Split keeps empty
        // entries, so "R;;W" or a trailing ';' produces empty substrings, and these fall through
        // to default. Matching is exact and case-sensitive, so " R" or "r" adds nothing.
        foreach (string substring in s.Split(';'))
        {
            switch (substring)
            {
                case "AR": // all readable attributes
                    permissions |= PermissionType.AttrReadable;
                    break;
                case "R": // readable data
                    permissions |= PermissionType.Readable;
                    break;
                case "W": // writable data
                    permissions |= PermissionType.Writable;
                    break;
                // "B" sets the same flag as "AR". Repeating a code, or giving both codes, changes
                // nothing, because OR-ing the same flag again leaves the result unchanged.
                case "B": // browsable
                    permissions |= PermissionType.AttrReadable;
                    break;
                case "HR": // history read
                    permissions |= PermissionType.HistoryReadable;
                    break;
                case "HI": // history insert
                    permissions |= PermissionType.HistoryInsert;
                    break;
                case "HM": // history modify
                    permissions |= PermissionType.HistoryModify;
                    break;
                case "HD": // history delete
                    permissions |= PermissionType.HistoryDelete;
                    break;
                case "E": // reading events
                    permissions |= PermissionType.EventReadable;
                    break;
                // "X" sets Writable, just like "W", so the result cannot tell method execution
                // apart from data writes.
                case "X": // method execution
                    permissions |= PermissionType.Writable;
                    break;
                case "AW": // all writable attributes
                    permissions |= PermissionType.AttrWritable;
                    break;
                case "OB": // observable via observation service
                    permissions |= PermissionType.Observation;
                    break;
                case "OP": // can be used for operation 
                    permissions |= PermissionType.Operation;
                    break;
                // AllPermissions is OR-ed in together with any other codes in the string, so the
                // order of the codes does not matter.
                case "A": // administrative access (not free allowed to use, only of internal interest)
                    permissions |= PermissionType.AllPermissions;
                    break;
                // Unknown codes are skipped rather than rejected, so a misspelled code silently
                // drops that permission.
                default:
                    break;
            }
        }
        return permissions;
    }

    /// <summary>
    /// Converts PermissionTypeDataType to PermissionType.
    /// </summary>
    public static PermissionType PermissionTypeFromPermissionTypeDataType(PermissionTypeDataType value)
    {
        // Call maps to Writable, the same flag as Write. WriteHistorizing maps to AttrWritable,
        // the same flag as WriteAttribute.
        switch (value)
        {
            case PermissionTypeDataType.Browse:
                return PermissionType.AttrReadable;
            case PermissionTypeDataType.Read:
                return PermissionType.Readable;
            case PermissionTypeDataType.Write:
                return PermissionType.Writable;
            case PermissionTypeDataType.Call:
                return PermissionType.Writable;
            case PermissionTypeDataType.ReceiveEvents:
                return PermissionType.EventReadable;
            case PermissionTypeDataType.WriteAttribute:
                return PermissionType.AttrWritable;
            case PermissionTypeDataType.ReadHistory:
                return PermissionType.HistoryReadable;
            case PermissionTypeDataType.InsertHistory:
                return PermissionType.HistoryInsert;
            case PermissionTypeDataType.ModifyHistory:
                return PermissionType.HistoryModify;
            case PermissionTypeDataType.DeleteHistory:
                return PermissionType.HistoryDelete;
            case PermissionTypeDataType.WriteHistorizing:
                return PermissionType.AttrWritable;
            // The role-permission values and the node or reference management values have no
            // PermissionType counterpart. They return None, exactly as unlisted values do at
            // default.
            case PermissionTypeDataType.ReadRolePermissions:
                return PermissionType.None;
            case PermissionTypeDataType.WriteRolePermissions:
                return PermissionType.None;
            case PermissionTypeDataType.AddReference:
            case PermissionTypeDataType.RemoveReference:
            case PermissionTypeDataType.DeleteNode:
            case PermissionTypeDataType.AddNode:
                return PermissionType.None;
            default:
                return PermissionType.None;
        }
    }
}
