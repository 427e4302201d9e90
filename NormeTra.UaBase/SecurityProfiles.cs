using System;
using System.Reflection;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The URNs of the security profiles supported by servers and clients.
    /// </summary>
    public static class SecurityProfiles
    {
        /// <summary>
        /// The URI prefix used for all security profiles defined by the OPC Foundation.
        /// </summary>
        public const string BaseUri = "http://opcfoundation.org/UA/SecurityPolicy#";

        /// <summary>
        /// No message security.
        /// </summary>
        public const string None = BaseUri + "None";

        /// <summary>
        /// Obsolete - should not be used. 
        /// </summary>
        public const string Basic128Rsa15 = BaseUri + "Basic128Rsa15";

        /// <summary>
        /// Obsolete - should not be used. 
        /// </summary>
        public const string Basic256 = BaseUri + "Basic256";

        /// <summary>
        /// Obsolete - should not be used. 
        /// </summary>
        public const string Https = BaseUri + "Https";

        /// <summary>
        /// RSA signature padded according to PKCS #1 v1.5, encryption padded according to PKCS#1 v2.1, AES-256 CBC, and SHA256.
        /// </summary>
        public const string Basic256Sha256 = BaseUri + "Basic256Sha256";

        /// <summary>
        /// RSA signature padded according to PKCS#1 v1.5, encryption padded according to OAEP with SHA1, AES-128 CBC, and SHA256.
        /// </summary>
        public const string Aes128Sha256RsaOaep = BaseUri + "Aes128_Sha256_RsaOaep";

        /// <summary>
        /// RSA signature padded according to PSS, encryption padded according to PKCS#1 v2.1, AES-256 CBC, and SHA256.
        /// </summary>
        public const string Aes256Sha256RsaPss = BaseUri + "Aes256_Sha256_RsaPss";

        /// <summary>
        /// PubSub Aes256 (CTR) policy.
        /// </summary> 
        public const string PubSubAes256Ctr = BaseUri + "PubSub-Aes256-CTR";

        /// <summary>
        /// PubSub Aes128 (CTR) policy.
        /// </summary> 
        public const string PubSubAes128Ctr = BaseUri + "PubSub-Aes128-CTR";

        /// <summary>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions, XDH, EdDSA, AES_GCM, HKDF, and Curve25519
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item>
        /// <description>XDH ECDH key derivation function used to derive symmetric keys.</description>
        /// </item>
        /// <item>
        /// <description>HKDF key generation function defined in RFC 5869.</description>
        /// </item>
        /// <item>
        /// <description>EdDSA signature generation and verification functions.</description>
        /// </item>
        /// <item>
        /// <description>encryption as defined in RFC 3394.</description>
        /// </item>
        /// <item>
        /// <description>AES_GCM symmetric encryption with auxiliary authenticated data as defined in RFC 5116.</description>
        /// </item>
        /// <item>
        /// <description>Curve25519 curve defined in RFC 7748.</description>
        /// </item>
        /// </list>
        /// </remarks>
        public const string ECCcurve25519 = BaseUri + "ECC_curve25519";

        /// <summary>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions, XDH, EdDSA, AES_GCM, HKDF, and Curve25519 (ChaChaPoly AEAD).
        /// </summary>
        public const string ECCcurve25519_ChaCha20Poly1305 = BaseUri + "ECC_curve25519_ChaCha20Poly1305";
        /// <summary>
        /// The URI the ECDSA signature, ECDHE_Key key derivation, AES_GCM, and NistP256 security profile.
        /// </summary>
        /// <remarks>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions (FIPS.SP.800-56Ar3), ECDSA signature generation and verification functions (FIPS.DS.186-4), AES_GCM symmetric encryption as defined in RFC 5116, and NistP256 curve defined in RFC 4055.
        /// </remarks>
        public const string ECCnistP256 = BaseUri + "ECC_nistP256";

        /// <summary>
        /// The URI the ECDSA signature, ECDHE_Key key derivation, AES_GCM, and NistP384 security profile.
        /// </summary>
        /// <remarks>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions (FIPS.SP.800-56Ar3), ECDSA signature generation and verification functions (FIPS.DS.186-4), AES_GCM symmetric encryption as defined in RFC 5116, and NistP384 curve defined in RFC 4055.
        /// </remarks>
        public const string ECCnistP384 = BaseUri + "ECC_nistP384";

        /// <summary>
        /// The URI the ECDSA signature, ECDHE_Key key derivation, AES_GCM, and brainpoolP256r1 security profile. 
        /// </summary>
        /// <remarks>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions (RFC 4050), ECDSA signature generation and verification functions (RFC 4050), AES_GCM symmetric encryption as defined in RFC 5116, and brainpoolP256r1 curve defined in RFC 5639. 
        /// </remarks>
        public const string ECCbrainpoolP256r1 = BaseUri + "ECC_brainpoolP256r1";

        /// <summary>
        /// The URI the ECDSA signature, ECDHE_Key key derivation, AES_GCM, and brainpoolP384r1 security profile.
        /// </summary>
        /// <remarks>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions (RFC 4050), ECDSA signature generation and verification functions (RFC 4050), AES_GCM symmetric encryption as defined in RFC 5116, and brainpoolP384r1 curve defined in RFC 5639. 
        /// </remarks>
        public const string ECCbrainpoolP384r1 = BaseUri + "ECC_brainpoolP384r1";

        /// <summary>
        /// The URI the ECDSA signature, ECDHE_Key key derivation, AES_GCM, and curve448 security profile.
        /// </summary>
        /// <remarks>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions, XDH, Ed448, AES_GCM, HKDF, and Curve448 (DHKEM(X448, HKDF-SHA512), HKDF-SHA512, AES-256-GCM).
        /// </remarks>
        public const string ECCcurve448 = BaseUri + "ECC_curve448";

        /// <summary>
        /// The URI the ECDSA signature, ECDHE_Key key derivation, AES_GCM, and curve448_ChaChaPoly security profile.
        /// </summary>
        /// <remarks>
        /// Combination of Elliptic Curve Diffie–Hellman key derive functions, XDH, Ed448, AES_GCM, HKDF, and Curve448(DHKEM(X448, HKDF-SHA512), HKDF-SHA512, ChaCha20Poly1305).
        /// </remarks>
        public const string ECCcurve448_ChaCha20Poly1305 = BaseUri + "ECC_curve448_ChaCha20Poly1305";

        /// <summary>
        /// Gets the URI that identifies the specified security profile.
        /// </summary>
        /// <param name="displayName">Name by which the profile is identified.</param>
        /// <returns>
        /// Corresponding URI which uniquely identifies the profile. Null if the profile is unknown.
        /// </returns>
        public static string GetUri(string displayName)
        {
            // Reflection returns every public constant, BaseUri included, and the order of the
            // returned fields is not guaranteed.
            foreach (FieldInfo field in typeof(SecurityProfiles).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Matching is case-sensitive and ordinal, so "basic256sha256" finds nothing. A
                // null name never matches and yields null. "BaseUri" matches and returns the bare
                // prefix.
                if (field.Name == displayName)
                {
                    // The fields are static constants, so the argument passed to GetValue is
                    // ignored.
                    return (string)field.GetValue(typeof(SecurityProfiles));
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the display name for the specified security profile.
        /// </summary> 
        /// <param name="policyUri">
        /// The URI of the security profile.
        /// </param>
        /// <returns>
        /// The display name of the profile. Null if the profile is unknown.
        /// </returns>
        public static string GetDisplayName(string policyUri)
        {
            foreach (FieldInfo field in typeof(SecurityProfiles).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Each constant holds a distinct URI, so at most one field matches. A null URI
                // matches no constant and yields null. Passing the bare prefix returns "BaseUri".
                if (policyUri == (string)field.GetValue(typeof(SecurityProfiles)))
                {
                    return field.Name;
                }
            }

            return null;
        }


        /// <summary>
        /// Gets the display names for all known security profiles.
        /// </summary>
        /// <returns>Names as string.</returns>
        public static string[] GetDisplayNames()
        {
            // The order of the returned names follows reflection order, which is not guaranteed to
            // match declaration order.
            FieldInfo[] fields = typeof(SecurityProfiles).GetFields(BindingFlags.Public | BindingFlags.Static);

            int ii = 0;
            // The array has one slot less than the field count because exactly one field, BaseUri,
            // is skipped. Skipping any further field would leave null entries at the end.
            String[] names = new String[fields.Length - 1];

            foreach (FieldInfo field in fields)
            {
                // BaseUri is only the prefix of the other constants and is not itself a profile.
                if (field.Name == nameof(BaseUri))
                {
                    continue;
                }
                names[ii++] = field.Name;
            }

            return names;
        }
        /// <summary>
        /// True for the five policies whose names end in an RSA suite: Basic128Rsa15, Basic256,
        /// Basic256Sha256, Aes128Sha256RsaOaep and Aes256Sha256RsaPss. None, Https, the PubSub
        /// policies, the ECC policies and a null or unknown URI all return false.
        /// </summary>
        internal static bool IsRsaSecurityPolicy(String policy)
        {
            // A switch on a string compares ordinally, so the URI must match the constant exactly,
            // including case.
            switch (policy)
            {
                case SecurityProfiles.Basic128Rsa15:
                case SecurityProfiles.Basic256:
                case SecurityProfiles.Basic256Sha256:
                case SecurityProfiles.Aes128Sha256RsaOaep:
                case SecurityProfiles.Aes256Sha256RsaPss:
                    {
                        return true;
                    }
            }

            return false;
        }
    }
}
