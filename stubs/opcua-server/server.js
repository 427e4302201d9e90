// Starts a real OPC UA server (node-opcua-server from npm) on 127.0.0.1, the OPC UA device whose endpoints
// api/machine/getEndPoint discovers. Usage: node server.js <port> (default 4850).
// It offers security policy None (mode None) and Basic256Sha256 and Aes128_Sha256_RsaOaep (modes Sign and
// SignAndEncrypt); its certificates are made on first start in ./pki.
const path = require("path");
const { OPCUAServer } = require("node-opcua-server");
const { SecurityPolicy, MessageSecurityMode } = require("node-opcua-secure-channel");
const { OPCUACertificateManager } = require("node-opcua-certificate-manager");

async function main() {
    const port = parseInt(process.argv[2] || process.env.OPCUA_PORT || "4850", 10);
    const serverCertificateManager = new OPCUACertificateManager({
        rootFolder: path.join(__dirname, "pki"),
        automaticallyAcceptUnknownCertificate: true
    });
    const server = new OPCUAServer({
        port,
        host: "127.0.0.1",
        hostname: "127.0.0.1",
        serverCertificateManager,
        securityPolicies: [SecurityPolicy.None, SecurityPolicy.Basic256Sha256, SecurityPolicy.Aes128_Sha256_RsaOaep],
        securityModes: [MessageSecurityMode.None, MessageSecurityMode.Sign, MessageSecurityMode.SignAndEncrypt],
        allowAnonymous: true,
        buildInfo: { productName: "SolbeRa OPC UA test server" }
    });
    await server.initialize();
    await server.start();
    console.log("OPC UA server listening on " + server.getEndpointUrl());
    for (const endpoint of server.endpoints[0].endpointDescriptions()) {
        console.log("endpoint " + endpoint.securityPolicyUri + " " + MessageSecurityMode[endpoint.securityMode]);
    }
    const stop = async () => { await server.shutdown(0); process.exit(0); };
    process.on("SIGINT", stop);
    process.on("SIGTERM", stop);
}

main().catch((err) => { console.error(err); process.exit(1); });
