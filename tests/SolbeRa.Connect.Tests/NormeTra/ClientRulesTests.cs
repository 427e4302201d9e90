/*
 * Tests rules of the OPC UA client library directly, without a server. It covers converting
 * browse-path strings to qualified names and back, and resolving namespace URIs through a
 * NamespaceTable. It also covers normalizing transport profile URIs and checking that response and
 * diagnostic lists fit the request count.
 */
using NormeTra.UaBase;
using NormeTra.UaClient;

namespace SolbeRa.Connect.Tests.NormeTra;

// Client rules the discovery path rests on: browse paths turn into qualified names on the server's table;
// discovered transport profiles are normalized and result counts checked.
public class ClientRulesTests
{
    [Fact]
    public void Browse_paths_map_to_qualified_names_of_the_server_table()
    {
        var names = AbsoluteName.ToQualifiedNames("2:Machine/Speed");
        // "Speed" has no prefix, so it gets index 0, while "Machine" takes the 2 written before
        // it.
        Assert.Equal(new ushort[] { 2, 0 }, names.Select(n => n.NamespaceIndex));
        Assert.Equal("2:Machine/Speed", AbsoluteName.ToString(names));

        var table = new NamespaceTable(new[] { "http://solbera.test/UA/" });
        var speed = AbsoluteName.ToQualifiedName(new AbsoluteName("Speed", "http://solbera.test/UA/"), table);
        // The single URI given to the table resolves to index 1, not 0; a URI missing from the
        // table throws.
        Assert.Equal((ushort)1, speed.NamespaceIndex);
        Assert.Throws<StatusException>(() => AbsoluteName.ToQualifiedName(new AbsoluteName("X", "urn:unknown"), table));

        var path = QualifiedPath.Empty.Append(speed);
        Assert.Empty(QualifiedPath.Empty);
        Assert.Single(path);
    }

    [Fact]
    public void Discovered_transport_profiles_are_normalized_and_result_counts_checked()
    {
        // Case, surrounding spaces and a trailing slash are ignored when matching the known UA TCP
        // profile; unknown URIs pass through unchanged and null stays null.
        Assert.Equal(TransportProfiles.UaTcp, TransportProfiles.NormalizeUri(" HTTP://opcfoundation.org/UA-Profile/Transport/UATCP-UASC-UABINARY/ "));
        Assert.Equal("urn:vendor:transport", TransportProfiles.NormalizeUri("urn:vendor:transport"));
        Assert.Null(TransportProfiles.NormalizeUri(null));

        var requested = new List<int> { 1, 2 };
        // Two results for two requests pass, and an empty diagnostics list is accepted.
        ClientBase.ValidateResponse(new List<int> { 10, 20 }, requested);
        ClientBase.ValidateDiagnosticInfos(new DiagnosticInfoCollection(), requested);
        // One result for two requests fails with BadUnexpectedError; one diagnostic for two
        // requests also throws.
        var error = Assert.Throws<StatusException>(() => ClientBase.ValidateResponse(new List<int> { 10 }, requested));
        Assert.Equal(StatusCodes.BadUnexpectedError, error.StatusCode.Code);
        Assert.Throws<StatusException>(() => ClientBase.ValidateDiagnosticInfos(new DiagnosticInfoCollection { new DiagnosticInfo() }, requested));
    }
}
