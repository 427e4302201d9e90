/*
 * Packs a secret into a self-describing, RSA-protected byte block and unpacks it again. Encrypt
 * fills in missing header values, derives fresh symmetric keys, lays out the header, key data,
 * padded payload and signature space in one buffer, then encrypts the key data with the recipient
 * certificate, encrypts the payload in place and signs everything before the signature. TryDecrypt
 * reads the header into a new instance and calls Decrypt, which checks the certificate hash and
 * splits the buffer. Decrypt then recovers the keys, verifies the signature and only then decrypts
 * the payload. Secret holds the whole encoded block before decryption and is replaced by the plain
 * secret afterwards, so a decrypted instance no longer carries its ciphertext.
 */
using System;
using System.Linq;
using System.Text;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Defines the structure of an encrypted chunk of bytes.
    /// </summary>
    public class EncryptedSecret
    {
        /// <summary>
        /// Written right after the TypeId when serializing; DeserializeHeader rejects any block
        /// whose byte at that spot differs from this value.
        /// </summary>
        public readonly byte EncodingMask = 1;

        #region Public properties

        /// <summary> 
        /// The type of secret.
        /// </summary>
        public NodeId TypeId { get; private set; }

        /// <summary>
        /// The URI of the security policy used to encrypt the data.
        /// </summary>
        public string SecurityPolicyUri { get; set; }

        /// <summary>
        /// The hash of the recipient's certificate.
        /// </summary>
        public byte[] CertificateHash { get; private set; }

        /// <summary>
        /// The length of the header in the encrypted bytes.
        /// </summary>
        internal int HeaderLength { get; set; }

        /// <summary>
        /// The length of the encrypted key data, encoded with SymmetricSigningKey, SymmetricEncryptingKey and InitializationVector
        /// </summary>
        public ushort KeyDataLength { get; private set; }

        /// <summary>
        /// The timestamp when the data was signed.
        /// </summary>
        public DateTime SigningTime { get; set; }

        /// <summary>
        /// The nonce used for the EphemeralKeys.
        /// </summary>
        public byte[] Nonce { get; set; }

        /// <summary>
        /// The byte[] secret.
        /// </summary>
        public byte[] Secret { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public EncryptedSecret() { }

        #endregion

        /// <summary>
        /// Encrypts the secret, serializes the object, and returns the encoded bytes.
        /// </summary>
        public byte[] Encrypt(ISecurityProvider securityProvider, ICertificate certificate, MessageContext context = null)
        {
            // Entry and exit trace lines pair up through the finally block, so the exit line is
            // logged even when validation or encryption throws.
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.Encrypt");
            }
            try
            {
                #region First validate the required data to prepare encryption.
                // All four inputs are checked before any property is changed, so a failed call
                // here leaves TypeId, Nonce, CertificateHash and SigningTime as they were.
                if (Secret == null) { throw new ArgumentNullException("Secret [EncryptedSecret]"); }
                if (string.IsNullOrEmpty(SecurityPolicyUri)) { throw new ArgumentNullException("SecurityPolicyUri [EncryptedSecret]"); }
                if (securityProvider == null) { throw new ArgumentNullException("SecurityProvider [EncryptedSecret]"); }
                if (certificate == null) { throw new ArgumentNullException("Certificate [EncryptedSecret]"); }
                // IsSupportedPolicy only says the provider knows the URI; the next check further
                // narrows the accepted policies to the RSA ones listed in
                // SecurityProfiles.IsRsaSecurityPolicy.
                if (!securityProvider.IsSupportedPolicy(SecurityPolicyUri)) { throw new Exception(SecurityPolicyUri + " is not supported by the SecurityProvider. [EncryptedSecret]"); }

                // Validate and update based on security policy using asymmetric key encryption algorithms
                if (SecurityProfiles.IsRsaSecurityPolicy(SecurityPolicyUri))
                {
                    // TypeId is set here rather than by the caller, because it is the first field
                    // serialized and the value DeserializeHeader uses to accept or reject a block.
                    TypeId = DataTypeIds.RsaEncryptedSecret;
                }
                else
                {
                    // ECC has no asymmetric key encrypting algorithm
                    throw new Exception(SecurityPolicyUri + " is not supported by EncryptedSecret format. [EncryptedSecret]");
                }
                #endregion

                // The crypto provider supplies every size used below (nonce, key, IV, padding,
                // signature and asymmetric output), so the layout depends on this policy URI as
                // well as on the data.
                using (ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = SecurityPolicyUri }))
                {
                    // A caller-supplied Nonce is kept; only a null one is replaced with random
                    // bytes of the provider's secure channel nonce length.
                    if (Nonce == null)
                    {
                        int nonceLength = cryptoProvider.SecureChannelNonceLength;
                        byte[] nonce = new byte[nonceLength];
                        cryptoProvider.GetRandomBytes(nonce, 0, nonceLength);

                        Nonce = nonce;
                    }
                    // This check also covers a caller-supplied nonce, which must match the
                    // policy's nonce length exactly.
                    if (Nonce.Length != cryptoProvider.SecureChannelNonceLength) { throw new Exception("Provided nonce length invalid. [EncryptedSecret]"); }
                    // The certificate must be one the provider allows for this policy before its
                    // hash is stored or its key is used for encryption.
                    if (!cryptoProvider.IsCertificateAllowed(certificate)) { throw new Exception("The configured security policy is not compatible with the used certificate. [EncryptedSecret]"); }

                    // Only the certificate hash is embedded; Decrypt later compares it with the
                    // decrypting certificate's hash before any decryption is attempted.
                    CertificateHash = certificate.InternalCertificate.GetCertHash();

                    context ??= new MessageContext();

                    // DateTime.MinValue marks an unset signing time, so an explicit value is
                    // serialized unchanged and only the default is replaced with the current UTC
                    // time.
                    if (SigningTime == DateTime.MinValue) { SigningTime = DateTime.UtcNow; }

                    // New signing key, encrypting key and IV are derived on every call, so two
                    // encryptions of the same secret produce different blocks.
                    GetKeys(cryptoProvider, out byte[] SigningKey, out byte[] EncryptingKey, out byte[] InitializationVector);

                    // SerializeBuffer writes the key data and payload in plain form and returns
                    // segments that point into the same buffer, so the following steps overwrite
                    // those regions in place.
                    SerializeBuffer(context, cryptoProvider, certificate, SigningKey,
                        EncryptingKey,
                        InitializationVector,
                        out byte[] encryptedSecret,
                        out ArraySegment<byte> keyDataSegment,
                        out ArraySegment<byte> encryptedKeyDataSegment,
                        out ArraySegment<byte> payloadSegment,
                        out ArraySegment<byte> signatureSegment);

                    // Key data is encrypted first, because its ciphertext fills the space reserved
                    // after the plaintext keys, and that space must be filled before the buffer is
                    // signed.
                    EncryptKeydata(cryptoProvider, certificate, keyDataSegment, encryptedKeyDataSegment);

                    // The same segment is passed as input and output, so the payload ciphertext
                    // replaces the plaintext inside encryptedSecret.
                    EncryptPayload(cryptoProvider, payloadSegment, payloadSegment, EncryptingKey, InitializationVector);

                    // Signing runs last so the signature covers the final header, the encrypted
                    // key data and the encrypted payload; signing earlier would sign plaintext
                    // that is then overwritten.
                    Sign(encryptedSecret, cryptoProvider, SigningKey, signatureSegment);

                    return encryptedSecret;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.Encrypt");
                }
            }
        }

        /// <summary>
        /// Lays out the whole block and back-fills the two length fields once the sizes are known.
        /// Layout: TypeId, EncodingMask, Length, SecurityPolicyUri, certificate hash, SigningTime,
        /// KeyDataLength, key data area, payload (Nonce, Secret, padding bytes, padding count),
        /// signature area. The key data and payload are plaintext when this returns.
        /// </summary>
        internal void SerializeBuffer(
            MessageContext messageContext,
            ICryptoProvider cryptoProvider,
            ICertificate certificate,
            byte[] signingKey,
            byte[] encryptingKey,
            byte[] initializationVector,
            out byte[] buffer,
            out ArraySegment<byte> keyDataSegment,
            out ArraySegment<byte> encryptedKeyDataSegment,
            out ArraySegment<byte> payloadSegment,
            out ArraySegment<byte> signatureSegment)
        {
            // Finalize the encrypted buffer structure
            using (BinaryEncoder encoder = new BinaryEncoder(messageContext))
            {
                encoder.WriteNodeId("TypeId", TypeId);
                encoder.WriteByte("EncodingMask", EncodingMask);
                // The Length field's offset is remembered so the real value can be written over
                // this placeholder zero once the total size is known.
                int lengthOffset = encoder.Position;
                encoder.WriteUInt32("Length", 0U);
                encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
                encoder.WriteByteString("Certificate", CertificateHash);
                encoder.WriteDateTime("SigningTime", SigningTime);

                // KeyDataLength also starts as a placeholder; it ends up holding the encrypted key
                // data size, not the plaintext size.
                int keyDataLengthOffset = encoder.Position;
                encoder.WriteUInt16("KeyDataLength", 0);
                int keyDataOffset = encoder.Position;

                encoder.WriteByteString("SigningKey", signingKey);
                encoder.WriteByteString("EncryptingKey", encryptingKey);
                encoder.WriteByteString("InitializationVector", initializationVector);

                // keyDataSize is the length of the three encoded key strings, each with its own
                // length prefix, which is the plaintext that AsymmetricEncrypt will later consume.
                int keyDataSize = encoder.Position - keyDataOffset;
                int encryptedKeyDataSize = cryptoProvider.GetAsymmetricEncryptedDataSize(certificate, keyDataSize);
                // The stream is grown so that the key data area can hold the larger ciphertext.
                // For example, if 92 bytes of key data encrypt to 256, the stream gains 164 bytes
                // and the payload starts 256 bytes after keyDataOffset.
                encoder.BaseStream.SetLength(encoder.Position + (encryptedKeyDataSize - keyDataSize));
                int keyDataEndOffset = encoder.Position;

                // The payload is placed after the encrypted size, not the plaintext size, so that
                // the asymmetric ciphertext written into this area later cannot overlap it.
                int payloadOffset = keyDataOffset + encryptedKeyDataSize;
                encoder.Position = payloadOffset;

                encoder.WriteByteArray("Nonce", Nonce);
                encoder.WriteByteArray("Secret", Secret);

                // The extra 2 counts the UInt16 padding count written after the padding, so the
                // padding makes Nonce, Secret, padding and count together fit the symmetric block
                // size. DeserializePayload repeats the same call to find the padding.
                ushort paddingNeeded = (ushort)cryptoProvider.GetSymmetricPadding(encoder.Position - payloadOffset + 2);

                if (paddingNeeded > 0)
                {
                    // Each padding byte holds the padding count. For example, a result of 3 writes
                    // bytes 3, 3, 3 followed by the UInt16 3, and DeserializePayload checks both.
                    byte paddingByte = (byte)paddingNeeded;
                    for (int ii = 0; ii < paddingNeeded; ii++)
                    {
                        encoder.WriteByte(null, paddingByte);
                    }
                }

                encoder.WriteUInt16("PayloadPaddingSize", paddingNeeded);

                int payloadEndOffset = encoder.Position;
                // Space for the symmetric signature is reserved at the end but left unwritten
                // until Sign fills it.
                encoder.BaseStream.SetLength(payloadEndOffset + cryptoProvider.GetSymmetricSignatureSize());

                // Back-filled with the encrypted key data size, which is the distance from the key
                // data start to the payload that SplitBuffer uses when decoding.
                encoder.Position = keyDataLengthOffset;
                encoder.WriteUInt16("KeyDataLength", (ushort)(payloadOffset - keyDataOffset));

                // Length counts every byte after the 4-byte Length field itself, including the
                // signature area, and matches the check in DeserializeHeader.
                encoder.Position = lengthOffset;
                encoder.WriteUInt32("Length", (uint)(encoder.BaseStream.Length - (lengthOffset + 4)));

                // The segments are built only after the encoder returns its final buffer, so they
                // point into the array that Encrypt returns.
                buffer = encoder.CloseAndReturnBuffer();

                // Both key segments start at keyDataOffset: the plaintext segment covers only the
                // encoded keys, while the encrypted segment spans the whole reserved area up to
                // the payload.
                encryptedKeyDataSegment = new ArraySegment<byte>(buffer, keyDataOffset, payloadOffset - keyDataOffset);
                keyDataSegment = new ArraySegment<byte>(buffer, keyDataOffset, keyDataEndOffset - keyDataOffset);
                payloadSegment = new ArraySegment<byte>(buffer, payloadOffset, payloadEndOffset - payloadOffset);
                // The signature segment is whatever follows the payload, which is exactly the size
                // reserved by the SetLength call above.
                signatureSegment = new ArraySegment<byte>(buffer, payloadEndOffset, buffer.Length - payloadEndOffset);
            }
        }

        /// <summary>
        /// Encrypt calls this with the same segment for input and output; any provider failure is
        /// rethrown with an added message and the original exception kept as the inner one.
        /// </summary>
        internal static void EncryptPayload(ICryptoProvider cryptoProvider, ArraySegment<byte> decryptedPayloadSegment, ArraySegment<byte> encryptedPayloadSegment, byte[] encryptingKey, byte[] initializationVector)
        {
            try
            {
                cryptoProvider.SymmetricEncrypt(encryptingKey, initializationVector, decryptedPayloadSegment, encryptedPayloadSegment);
            }
            catch (Exception e)
            {
                throw new Exception("Encrypt secret failed.", e);
            }
        }

        /// <summary>
        /// The certificate's key encrypts the plaintext key segment into the larger segment that
        /// shares its start offset.
        /// </summary>
        internal static void EncryptKeydata(ICryptoProvider cryptoProvider, ICertificate certificate, ArraySegment<byte> keyDataSegment, ArraySegment<byte> encryptedKeyDataSegment)
        {
            try
            {
                cryptoProvider.AsymmetricEncrypt(certificate, keyDataSegment, encryptedKeyDataSegment);
            }
            catch (Exception e)
            {
                throw new Exception("Encrypt keys failed.", e);
            }
        }

        /// <summary>  
        /// Deserializes the object and decrypts the secret.
        /// </summary>
        internal void Decrypt(ISecurityProvider securityProvider, ICertificate certificate, MessageContext context)
        {
            #region Validate the provided data to process the request.

            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.Decrypt");
            }
            try
            {
                // Here Secret must still hold the full encoded block; it is replaced with the
                // plain secret only at the end of this method.
                if (Secret == null) { throw new ArgumentNullException("Secret [EncryptedSecret]"); }
                if (string.IsNullOrEmpty(SecurityPolicyUri)) { throw new ArgumentNullException("SecurityPolicyUri [EncryptedSecret]"); }
                if (securityProvider == null) { throw new ArgumentNullException("SecurityProvider [EncryptedSecret]"); }
                if (certificate == null) { throw new ArgumentNullException("Certificate [EncryptedSecret]"); }
                context ??= new MessageContext();

                // Checking the hash first means a block addressed to another certificate fails
                // before any asymmetric decryption is tried.
                bool match = CertificateHash.SequenceEqual(certificate.InternalCertificate.GetCertHash());
                if (!match) { throw new Exception("CertificateHash does not match decrypting certificate. [EncryptedSecret]"); }

                // A zero header or key data length means the header has not been read yet. After
                // TryDeserializeHeader both are set, so the header is not read a second time.
                if (HeaderLength == 0 || KeyDataLength == 0) { DeserializeHeader(context); }
                using (ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = SecurityPolicyUri }))
                {
                    // The signature length comes from the provider, so the block is split using
                    // the sizes of the policy named in its own header.
                    SplitBuffer(Secret, HeaderLength, KeyDataLength, cryptoProvider,
                 out ArraySegment<byte> encryptedKeyDataSegment,
                 out ArraySegment<byte> encryptedPayloadSegment,
                 out ArraySegment<byte> signatureSegment);

                    // The signing key is inside the encrypted key data, so the key data must be
                    // decrypted before the signature can be checked.
                    DecryptKeydata(cryptoProvider, certificate, encryptedKeyDataSegment, out ArraySegment<byte> keyDataSegment);
                    DeserializeKeyData(context, keyDataSegment, out byte[] signingKey, out byte[] encryptingKey, out byte[] initializationVector);

                    // The signature is verified before the payload is decrypted, so a tampered
                    // block fails without its payload ever being decoded.
                    if (!VerifySigning(Secret, cryptoProvider, signingKey, signatureSegment)) { throw new Exception("Verify Signature failed. [EncryptedSecret]"); }

                    DecryptPayload(cryptoProvider, encryptedPayloadSegment, encryptingKey, initializationVector, out ArraySegment<byte> payloadSegment);
                    // Passing this instance makes DeserializePayload overwrite Nonce and Secret,
                    // so after this call Secret holds the plain secret instead of the encoded
                    // block.
                    DeserializePayload(cryptoProvider, context, this, payloadSegment);
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.Decrypt");
                }
            }

            #endregion
        }

        /// <summary>
        /// Tries to decrypt the provided bytes.
        /// </summary>
        /// <param name="encryptedBytes">The encrypted bytes.</param>
        /// <param name="securityProvider">The security provider.</param>
        /// <param name="certificate">The certificate to use for the decryption.</param>
        /// <param name="context">The context.</param>
        /// <param name="decryptedSecret">The decrypted secret.</param>
        public static bool TryDecrypt(byte[] encryptedBytes, ISecurityProvider securityProvider, ICertificate certificate, MessageContext context, out EncryptedSecret decryptedSecret)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.TryDecrypt");
            }
            // If the header parses but Decrypt throws, decryptedSecret still refers to the partly
            // filled instance, although the method returns false.
            decryptedSecret = null;
            try
            {
                context ??= new MessageContext();
                // The returned headerLength is not read here; the header values are carried by the
                // decryptedSecret instance, whose Secret is the input bytes.
                if (!TryDeserializeHeader(encryptedBytes, context, out int headerLength, out decryptedSecret)) { return false; }
                decryptedSecret.Decrypt(securityProvider, certificate, context);
                return true;
            }
            catch (StatusException se)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(se, "Try decrypt secret failed. [EncryptedSecret]");
                }
                // Status errors and any other exceptions both end as a false result, differing
                // only in the traced message.
                return false;
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error while try decrypt secret. [EncryptedSecret]");
                }
                return false;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.TryDecrypt");
                }
            }
        }

        /// <summary>
        /// Reads the header fields from Secret and records HeaderLength as the offset where the
        /// encrypted key data begins.
        /// </summary>
        internal void DeserializeHeader(MessageContext context)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.DeserializeHeader");
            }
            try
            {
                #region First validate the required data to prepare decryption.
                // An empty array is rejected along with null, because even the TypeId could not be
                // read from it.
                if (Secret == null || Secret.Length == 0) { throw new ArgumentNullException("No bytes to deserialize. [EncryptedSecret]"); }
                #endregion

                // Deserialize header
                using (BinaryDecoder decoder = new BinaryDecoder(Secret, context))
                {
                    NodeId nodeId = decoder.ReadNodeId("TypeId");
                    // The ECC type is rejected with BadIdentityTokenRejected and any other unknown
                    // type with BadIdentityTokenInvalid, so callers can tell the two cases apart
                    // by status code.
                    if (nodeId == DataTypeIds.EccEncryptedSecret) { throw new StatusException(StatusCodes.BadIdentityTokenRejected, "Secret Type not supported. [EncryptedSecret]"); }
                    else if (nodeId != DataTypeIds.RsaEncryptedSecret) { throw new StatusException(StatusCodes.BadIdentityTokenInvalid, "Secret Type not supported. [EncryptedSecret]"); }

                    if (decoder.ReadByte("EncodingMask") != EncodingMask) { throw new StatusException(StatusCodes.BadIdentityTokenRejected, "Wrong EncodingMask. [EncryptedSecret]"); }
                    // After the UInt32 is read, Position points just past it, so the stored length
                    // must equal the remaining byte count. The values are compared as ulong so a
                    // large stored value cannot wrap around.
                    if (((ulong)decoder.ReadUInt32("Length")) != (ulong)Secret.Length - (ulong)decoder.Position) { throw new StatusException(StatusCodes.BadIdentityTokenRejected, "Invalid length. [EncryptedSecret]"); }

                    // The properties are set only after TypeId, mask and length have all passed,
                    // so a rejected block leaves them untouched.
                    TypeId = nodeId;
                    SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
                    CertificateHash = decoder.ReadByteString("Certificate");
                    SigningTime = decoder.ReadDateTime("SigningTime");
                    KeyDataLength = decoder.ReadUInt16("KeyDataLength");
                    // HeaderLength is the decoder offset after KeyDataLength, which is exactly
                    // where SerializeBuffer began the key data area.
                    HeaderLength = decoder.Position;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.DeserializeHeader");
                }
            }
        }

        internal static bool TryDeserializeHeader(byte[] encryptedBytes, MessageContext context, out int headerLength, out EncryptedSecret decryptedSecret)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> EncryptedSecretFormat.TryDeserializeHeader");
            }
            headerLength = 0;
            // The new instance takes the input array as its Secret, so DeserializeHeader reads
            // from it and Decrypt later splits that same array.
            decryptedSecret = new EncryptedSecret() { Secret = encryptedBytes };

            try
            {
                decryptedSecret.DeserializeHeader(context);
                headerLength = decryptedSecret.HeaderLength;

                return true;
            }
            catch (StatusException se)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(se, "Try deserialize header failed. [EncryptedSecret]");
                }
                // The instance created above is still handed back through decryptedSecret even
                // when false is returned.
                return false;
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error while try deserialize header. [EncryptedSecret]");
                }
                return false;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= EncryptedSecretFormat.TryDeserializeHeader");
                }
            }
        }

        /// <summary>
        /// Splits an encoded block into three views of the same array without copying: key data
        /// from headerLength for keyDataLength bytes, a fixed-size signature at the end, and the
        /// payload in between.
        /// </summary>
        internal static void SplitBuffer(byte[] buffer, int headerLength, ushort keyDataLength, ICryptoProvider cryptoProvider,
            out ArraySegment<byte> encryptedKeyDataSegment, out ArraySegment<byte> payloadSegment, out ArraySegment<byte> signatureSegment)
        {
            int signatureLength = cryptoProvider.GetSymmetricSignatureSize();
            encryptedKeyDataSegment = new ArraySegment<byte>(buffer, headerLength, keyDataLength);
            // The payload size is derived, not stored. For example, a 400-byte block with a
            // 60-byte header, 256 bytes of key data and a 32-byte signature leaves 52 payload
            // bytes.
            payloadSegment = new ArraySegment<byte>(buffer, headerLength + keyDataLength, buffer.Length - (headerLength + keyDataLength + signatureLength));
            // The signature starts right after the payload, so it always ends at the last byte of
            // the buffer.
            signatureSegment = new ArraySegment<byte>(buffer, headerLength + keyDataLength + payloadSegment.Count, signatureLength);
        }

        /// <summary>
        /// The output buffer is sized from the policy's key sizes rather than read from the block,
        /// so its length must match what SerializeBuffer encoded.
        /// </summary>
        internal static void DecryptKeydata(ICryptoProvider cryptoProvider, ICertificate certificate, ArraySegment<byte> encryptedKeyDataSegment, out ArraySegment<byte> keyDataSegment)
        {
            try
            {
                // Each of the three key strings adds 4 bytes for its length prefix. For example,
                // sizes 32, 32 and 16 give 36 + 36 + 20 = 92 bytes.
                int keyDataLength = 0;
                keyDataLength += cryptoProvider.SymmetricSigningKeySize + 4;
                keyDataLength += cryptoProvider.SymmetricEncryptingKeySize + 4;
                keyDataLength += cryptoProvider.SymmetricInitializationVectorSize + 4;

                // The output segment is created inline and assigned to the out parameter within
                // the call, so the caller gets the buffer the provider writes into.
                cryptoProvider.AsymmetricDecrypt(certificate, encryptedKeyDataSegment, keyDataSegment =
                new ArraySegment<byte>(new byte[keyDataLength]));
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Decrypt keys failed. [EncryptedSecret]");
                }
                throw;
            }
        }

        /// <summary>
        /// Reads the three keys in the order SerializeBuffer wrote them: signing key, encrypting
        /// key, initialization vector.
        /// </summary>
        internal static void DeserializeKeyData(MessageContext messageContext, ArraySegment<byte> keyDataSegment, out byte[] signingKey, out byte[] encryptingKey, out byte[] initializationVector)
        {
            try
            {
                using (BinaryDecoder keyDecoder = new BinaryDecoder(keyDataSegment, messageContext))
                {
                    signingKey = keyDecoder.ReadByteString("SigningKey");
                    encryptingKey = keyDecoder.ReadByteString("EncryptingKey");
                    initializationVector = keyDecoder.ReadByteString("InitializationVector");

                    // Leftover bytes after the third key mean the decrypted key data does not have
                    // the expected layout, so it is rejected.
                    if (keyDecoder.Position != keyDataSegment.Count) { throw new StatusException(StatusCodes.BadIdentityTokenInvalid); }
                }
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Deserialize keys failed. [EncryptedSecret]");
                }
                throw;
            }
        }

        internal static void DecryptPayload(ICryptoProvider cryptoProvider, ArraySegment<byte> encryptedPayloadSegment, byte[] encryptingKey, byte[] initializationVector, out ArraySegment<byte> decryptedPayloadSegment)
        {
            try
            {
                // The output is sized by the provider's plaintext size for this ciphertext length,
                // and the encrypted segment itself is left unchanged.
                decryptedPayloadSegment = new ArraySegment<byte>(new byte[cryptoProvider.GetSymmetricPlainTextDataSize(encryptedPayloadSegment.Count)]);
                cryptoProvider.SymmetricDecrypt(encryptingKey, initializationVector, encryptedPayloadSegment, decryptedPayloadSegment);
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Decrypt secret failed. [EncryptedSecret]");
                }
                throw;
            }
        }

        /// <summary>
        /// Reverses the payload layout and checks the padding against a recomputed count rather
        /// than trusting only the stored one.
        /// </summary>
        internal static void DeserializePayload(ICryptoProvider cryptoProvider, MessageContext messageContext, EncryptedSecret decryptedSecret, ArraySegment<byte> decryptedPayloadSegment)
        {
            using (BinaryDecoder payloadDecoder = new BinaryDecoder(decryptedPayloadSegment, messageContext))
            {
                try
                {
                    // Nonce and Secret are set on the given instance before the padding is
                    // checked, so they stay set even when a later check throws.
                    decryptedSecret.Nonce = (byte[])payloadDecoder.ReadByteArray("Nonce");
                    decryptedSecret.Secret = (byte[])payloadDecoder.ReadByteArray("Secret");

                    // Position is measured from the start of the decrypted payload, matching the
                    // offset used when padding was added, and the extra 2 again counts the
                    // trailing UInt16.
                    int paddingCount = cryptoProvider.GetSymmetricPadding(payloadDecoder.Position + 2);
                    for (int i = 0; i < paddingCount; i++)
                    {
                        // Every padding byte must equal the padding count, mirroring the fill
                        // value written by SerializeBuffer.
                        if (payloadDecoder.ReadByte("Padding") != (byte)paddingCount)
                        {
                            throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
                        }
                    }

                    // The stored count must also equal the recomputed one, so both the padding
                    // bytes and the trailing UInt16 must agree.
                    if (paddingCount != payloadDecoder.ReadUInt16("PaddingSize"))
                    {
                        throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
                    }
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Deserialize secret failed. [EncryptedSecret]");
                    }
                    throw;
                }
            }
        }

        internal static void Sign(byte[] buffer, ICryptoProvider cryptoProvider, byte[] signingKey, ArraySegment<byte> signatureSegment)
        {
            // The signed range is the buffer from the start up to the signature segment's length
            // from the end, so the whole header, key data and payload are covered.
            cryptoProvider.SymmetricSign(signingKey, new ArraySegment<byte>(buffer, 0, buffer.Length - signatureSegment.Count), signatureSegment);
        }

        internal static bool VerifySigning(byte[] buffer, ICryptoProvider cryptoProvider, byte[] signingKey, ArraySegment<byte> signatureSegment)
        {
            // The same range as Sign is recomputed from the buffer and the signature length, so
            // both sides must hand in the full encoded block.
            return cryptoProvider.SymmetricVerify(signingKey, new ArraySegment<byte>(buffer, 0, buffer.Length - signatureSegment.Count), signatureSegment);
        }

        /// <summary>
        /// Produces the signing key, encrypting key and IV for one encryption, sized by the policy
        /// and returned in that order.
        /// </summary>
        internal static void GetKeys(ICryptoProvider cryptoProvider, out byte[] SigningKey, out byte[] EncryptingKey, out byte[] InitializationVector)
        {
            int[] keyLengths;

            SigningKey = null;
            EncryptingKey = null;
            InitializationVector = null;

            if (cryptoProvider == null)
            {
                throw new ArgumentNullException("cryptoProvider");
            }

            // The order of sizes in this array fixes the order of the keys returned by DeriveKeys,
            // which the assignments at the end rely on.
            keyLengths = new int[] {
                cryptoProvider.SymmetricSigningKeySize,
                cryptoProvider.SymmetricEncryptingKeySize,
                cryptoProvider.SymmetricInitializationVectorSize
            };

            byte[][] keys;
            try
            {
                // Both challenges are fresh random bytes of the nonce length, so the derived keys
                // depend only on this call's randomness and not on any session.
                byte[] clientChallenge = new byte[cryptoProvider.SecureChannelNonceLength];
                cryptoProvider.GetRandomBytes(clientChallenge, 0, clientChallenge.Length);

                byte[] serverChallenge = new byte[cryptoProvider.SecureChannelNonceLength];
                cryptoProvider.GetRandomBytes(serverChallenge, 0, serverChallenge.Length);

                // Any failure in random generation or derivation is traced and rethrown, and the
                // out parameters stay null.
                keys = cryptoProvider.DeriveKeys(clientChallenge, serverChallenge, keyLengths);
            }
            catch (Exception e)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Generate encryption keys failed. [EncryptedSecret]");
                }
                throw;
            }

            SigningKey = keys[0];
            EncryptingKey = keys[1];
            InitializationVector = keys[2];
        }

        /// <summary>
        /// Converts a plain text string to put into the secret as a byte[] 
        /// </summary>
        public void SetPlainTextSecret(string secret)
        {
            // A null argument leaves the current Secret unchanged instead of clearing it.
            if (secret != null) { Secret = TypeUtils.UTF8.GetBytes(secret); }
        }

        /// <summary>
        /// Converts the secret to a plain text string.
        /// </summary>
        public string GetPlainTextSecret()
        {
            // Only meaningful after decryption or SetPlainTextSecret; before decryption Secret
            // holds the encoded block, which is decoded as UTF-8 just the same.
            if (Secret != null) { return TypeUtils.UTF8.GetString(Secret); }
            return null;
        }
    }
}
