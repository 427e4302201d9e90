/*
 * Checks NodeId and ExpandedNodeId text forms, namespace resolution, StatusCode severity, symbols
 * and limit bits, Variant type inference and conversion, and the DataValue fallback. Each test
 * builds its values directly and compares them, so no state is shared and no call order matters.
 */
using NormeTra.UaBase;

namespace SolbeRa.Connect.Tests.NormeTra;

// The rules of NormeTra.UaBase that endpoint discovery rests on.
public class UaBaseTests
{
    [Fact]
    public void NodeIds_parse_and_format_in_the_text_form()
    {
        // Without an ns= prefix the namespace index is 0, and the parsed value equals
        // ObjectIds.Server, so NodeId equality goes by value.
        var numeric = NodeId.Parse("i=2253");
        Assert.Equal((ushort)0, numeric.NamespaceIndex);
        Assert.Equal(IdType.Numeric, numeric.IdType);
        Assert.Equal(2253u, numeric.Identifier);
        Assert.Equal(ObjectIds.Server, numeric);

        var text = NodeId.Parse("ns=2;s=Line1.Speed");
        Assert.Equal(IdType.String, text.IdType);
        Assert.Equal("ns=2;s=Line1.Speed", text.ToString());

        var expanded = ExpandedNodeId.Parse("nsu=http://solbera.test/UA/;i=5");
        Assert.Equal("http://solbera.test/UA/", expanded.NamespaceUri);
        Assert.Equal(5u, expanded.Identifier);

        // The table gets one URI, yet index 0 already holds Namespaces.OpcUa, so the given URI
        // sits at index 1; ToNodeId finds it there from the expanded id's URI.
        var table = new NamespaceTable(new[] { "http://solbera.test/UA/" });
        Assert.Equal(Namespaces.OpcUa, table[0]);
        Assert.Equal((ushort)1, ExpandedNodeId.ToNodeId(expanded, table).NamespaceIndex);

        Assert.Throws<FormatException>(() => NodeId.Parse("ns=x;i=1"));
    }

    [Fact]
    public void StatusCodes_carry_severity_symbol_and_info_bits()
    {
        StatusCode timeout = StatusCodes.BadTimeout;
        Assert.True(timeout.IsBad());
        Assert.Equal("BadTimeout", timeout.Format());
        Assert.Equal("The operation timed out.", timeout.Message);
        Assert.True(StatusCode.IsUncertain(StatusCodes.Uncertain));
        Assert.True(StatusCode.IsGood(StatusCodes.GoodCallAgain));

        // SetLimitBits returns a code whose LimitBits reads High while CodeBits still equals Good,
        // so the limit bits sit apart from the code bits.
        StatusCode limited = new StatusCode(StatusCodes.Good).SetLimitBits(LimitBits.High);
        Assert.Equal(LimitBits.High, limited.LimitBits);
        Assert.Equal(StatusCodes.Good, limited.CodeBits);
        Assert.Equal("0x1234", new StatusCode(0x12340000).Format());
    }

    [Fact]
    public void Variants_know_the_type_and_rank_of_their_value()
    {
        Assert.Equal(new TypeInfo(BuiltInType.Int32, ValueRanks.Scalar), new Variant(5).TypeInfo);
        Assert.Equal(TypeInfo.Arrays.String, new Variant(new[] { "a", "b" }).TypeInfo);
        Assert.Equal(TypeInfo.Scalars.ByteString, new Variant(new byte[] { 1, 2 }).TypeInfo);
        Assert.Equal(TypeInfo.Scalars.ExtensionObject, new Variant(new ExtensionObject(new UserTokenPolicy())).TypeInfo);

        // A null TypeInfo leaves the Variant to work out the two-dimensional array itself, which
        // it reports as a matrix with dimensions 2 and 3.
        var matrix = new Variant(new int[2, 3], (TypeInfo)null);
        Assert.True(matrix.IsMatrix);
        Assert.Equal(new[] { 2, 3 }, matrix.Dimensions);

        Assert.Equal("42", new Variant(42).ConvertTo(BuiltInType.String).Value);
        Assert.Equal(7u, new Variant("7").ConvertTo(BuiltInType.UInt32).Value);
        Assert.Throws<StatusException>(() => new Variant("seven").ConvertTo(BuiltInType.UInt32));
        // GetValue returns the stored value under a good status, and the given default, here -1,
        // under BadTimeout.
        Assert.Equal(5, new DataValue(new Variant(5)).GetValue(-1));
        Assert.Equal(-1, new DataValue(new Variant(5), StatusCodes.BadTimeout).GetValue(-1));
    }
}
