using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Globalization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Only Code is a DataMember, so diagnostics and nested statuses are not carried through
	/// data-contract serialization.
	/// </summary>
	[DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public struct StatusCode : IComparable, IFormattable
    {
        #region Private Fields
        private const uint s_DebuggingCode = 0xFFFFFFFF;
		private uint m_code;        
        private readonly Diagnostics m_diagnostics;
        private readonly List<StatusCode> m_nested;

        /// <summary>
        /// Info-bit layout in the low 16 bits: bits 0-4 are the aggregate bits, bit 7 is overflow,
        /// bits 8-9 are the limit bits, bit 10 is the data-value-info flag, bit 14 is semantics
        /// changed and bit 15 is structure changed.
        /// </summary>
        private const uint s_AggregateBits = 0x0000001F;
        private const uint s_OverflowBit = 0x00000080;
        private const uint s_LimitBits = 0x00000300;
        private const uint s_DataValueInfoType = 0x00000400;
        private const uint s_SemanticsChangedBit = 0x00004000;
        private const uint s_StructureChangedBit = 0x00008000;
        #endregion

        #region Constructors, Destructors, and Initializers
        /// <summary>
        /// Initializes the value with the specified code.
        /// </summary>
        public StatusCode(uint code, string symbolicId, string namespaceUri, LocalizedText localizedText, string additionalInfo, StatusCode innerStatus)
        {
            this.m_code = code;
            this.m_diagnostics = new Diagnostics(symbolicId, namespaceUri, localizedText, additionalInfo, innerStatus);
            this.m_nested = null;
        }

        /// <summary>
        /// Initializes the value with the specified code.
        /// </summary>
        public StatusCode(uint code)
		{
			this.m_code = code;
			this.m_diagnostics = null;
            this.m_nested = null;
		}

		/// <summary>
		/// Initializes the value with the code and message associated with an exception.
		/// </summary>
		public StatusCode(Exception e)
		{
            // A StatusException supplies its own code and diagnostics. Any other exception is
            // turned into a bad code carrying the exception message and stack trace.
            StatusException system = e as StatusException;
            			
            if (system != null)
            {
                this.m_code = system.StatusCode.Code;
                this.m_diagnostics = system.StatusCode.Diagnostics;
            }
            else
            {
                // 0x80000000 has the top bits 10, so IsBad is true for it.
                this.m_code = 0x80000000;
                this.m_diagnostics = new Diagnostics(null, null, e.Message, e.StackTrace, 0);
            }

            this.m_nested = null;
		}
        
        /// <summary>
        /// Initializes the value with a default code and the error message associated with a .NET exception when the exception
        /// does not specify one.
		/// </summary>
		public StatusCode(Exception e, uint defaultCode, string message, params object[] args)
		{
			StatusException system = e as StatusException;

			Diagnostics diagnostics = null;
			
			if (system != null)
			{
				m_code = system.StatusCode.Code;
				diagnostics = system.StatusCode.Diagnostics;
			}
			else
			{
				m_code = defaultCode;
				diagnostics = new Diagnostics(null, null, e.Message, e.StackTrace, 0);
			}
			
			// create summary of nested exceptions and their call stacks.
			StringBuilder buffer = new StringBuilder();

			// This walks the InnerException chain from the outermost exception inward. A blank
			// line separates entries, and each entry is "[TypeName] message" followed by that
			// exception's stack trace.
			for (Exception ex = e; ex != null; ex = ex.InnerException)
			{
				if (buffer.Length > 0)
				{
					buffer.AppendLine();
					buffer.AppendLine();
				}

				buffer.Append("[");
				buffer.Append(ex.GetType().Name);
				buffer.Append("] ");
				buffer.Append(ex.Message);
				buffer.AppendLine();
				buffer.Append(ex.StackTrace);
			};

			string stackTrace = buffer.ToString();

			// format message

			if (!String.IsNullOrEmpty(message))
			{
				// String.Format only runs when args are supplied, so a literal message containing
				// braces is used as-is instead of throwing.
				if (args != null && args.Length > 0)
				{
					message = String.Format(CultureInfo.CurrentCulture, message, args);
				}

				// When an explicit message is given, the original code and its diagnostics become
				// the inner status, and the new diagnostics carry the message and the combined
				// stack trace.
				m_diagnostics = new Diagnostics(null, null, message, stackTrace, new StatusCode(m_code, diagnostics));
			} 
			else if (diagnostics != null)
			{
				// With no message, the existing diagnostics fields are kept, but the additional
				// info is replaced by the combined stack trace of the whole exception chain.
				m_diagnostics = new Diagnostics(diagnostics.SymbolicId, diagnostics.NamespaceUri, diagnostics.LocalizedText, stackTrace, diagnostics.InnerStatus);
			}
			else
			{
				m_diagnostics = new Diagnostics(null, null, null, stackTrace, 0);
			}

            this.m_nested = null;
		}

		/// <summary>
		/// Initializes the value with a default message and code.
		/// </summary>
		public StatusCode(uint code, string message, params object[] args)
		{
			m_code = code;
		
			if (args != null && args.Length > 0)
			{
				message = String.Format(CultureInfo.CurrentCulture, message, args);
			}

			m_diagnostics = new Diagnostics(null, null, message, null, 0);
            this.m_nested = null;
		}
		
		/// <summary>
		/// Initializes the value with a code and a localized message.
		/// </summary>
		public StatusCode(uint code, LocalizedText message)
		{
			m_code = code;
			m_diagnostics = new Diagnostics(null, null, message, null, 0);
            this.m_nested = null;
		}

        /// <summary>
        /// Initializes the embedded status code with nested status (nested status codes use synthetic nesting)
        /// </summary>
        /// <param name="status">The throwing status.</param>
        /// <param name="nestedStatus">The nested status.</param>
        public StatusCode(StatusCode status, StatusCode nestedStatus)
        {
            // The nested list is copied rather than shared. Struct copies hold the same list
            // reference, so adding to it in place would also change the status that was passed in.
            // Each wrap appends exactly one entry to the end.
            if (status.m_nested != null)
                this.m_nested = new List<StatusCode>(status.m_nested);
            else
                this.m_nested = new List<StatusCode>();

            this.m_nested.Add(nestedStatus);
            // The wrapping status keeps its own code and diagnostics; only the nested list grows.
            this.m_code = status.Code;
            this.m_diagnostics = status.Diagnostics;
        }

		/// <summary>
		/// Create a new status code by embedding diagnostics.
		/// </summary>
		public StatusCode(StatusCode code, int index, IList<DiagnosticInfo> diagnosticInfos, IList<String> strings)
		{
            this.m_code = code.Code;
            // Only the numeric code of the passed status is kept; its diagnostics and nested list
            // are replaced or dropped.
            this.m_diagnostics = Diagnostics.Create(index, diagnosticInfos, strings);
            this.m_nested = null;
		}

        /// <summary>
        /// Create a new status code by embedding diagnostics.
        /// </summary>
        public StatusCode(StatusCode code, DiagnosticInfo diagnosticInfo, IList<string> strings)
        {
            this.m_code = code.Code;
            this.m_diagnostics = new Diagnostics(diagnosticInfo, strings);
            this.m_nested = null;
        }

		/// <summary>
		/// Initializes the value with all the available information.
		/// </summary>
		public StatusCode(uint code, Diagnostics diagnostics)
		{
			m_code       = code;          
            m_diagnostics = diagnostics;
            this.m_nested = null;
		}

        /// <summary>
        /// Initializes the value with all the available information.
        /// </summary>
        private StatusCode(uint code, Diagnostics diagnostics, List<StatusCode> nested)
        {
            m_code = code;
            m_diagnostics = diagnostics;
            this.m_nested = nested;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The complete 32bit StatusCode value, the 16 most significant bits are the major code and the 16 least
        /// significant bits are the indicator for overflows, limits and structural changes.
        /// </summary>
        [DataMember(Name = "Code", Order = 1, IsRequired = false)]
        public uint Code
        {
            get { return m_code; }
            // The internal setter changes only this struct instance; copies made earlier keep the
            // old code.
            internal set { m_code = value; }
        }

	    /// <summary>
		/// The optional diagnostic information that is associated with the status code.
		/// </summary>
		public Diagnostics Diagnostics
		{
			get { return m_diagnostics; }
		}

        /// <summary>
        /// The message associated with the code.
        /// </summary>
        public string Message
        {
            get
            {
                if (m_diagnostics != null)
                {
                    // The message is taken in priority order: localized text, then symbolic id and
                    // namespace, then the dictionary description of the major code, then a generic
                    // text with the symbolic code.
                    if (!LocalizedText.IsNullOrEmpty(m_diagnostics.LocalizedText))
                    {
                        return m_diagnostics.LocalizedText.Text;
                    }

                    if (!String.IsNullOrEmpty(m_diagnostics.SymbolicId))
                    { 
                        return $"An error occured ({this}) with SymbolicId '{m_diagnostics.SymbolicId}' from Namespace '{m_diagnostics.NamespaceUri}'";
                    }
                }

                if (StatusCodes.Dictionary.TryGetValue(this.CodeBits, out StatusCodeDescription description))
                {
                    return description.Text;
                }

                return $"An error occured ({this}).";
            }
        }

        /// <summary>
        /// The nested status codes that are embedded in this status.
        /// </summary>
        public List<StatusCode> Flattened
        {
            get
            {
                // The result always starts with this status, followed by the nested statuses in
                // depth-first pre-order. An unnested status yields a list of one.
                List<StatusCode> flattened = new List<StatusCode>() { this };
                Flatten(flattened, this);
                return flattened;
            }
        }
        
        /// <summary>
        /// Adds a chain of nested status codes to an existing collection.
        /// </summary>
        private static void Flatten(IList<StatusCode> ret, StatusCode current)
        {
            if (current.m_nested == null)
            {
                return;
            }

            foreach (StatusCode status in current.m_nested)
            {
                ret.Add(status);
                Flatten(ret, status);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the major code with the bad, good, uncertain bits.
        /// </summary>
        /// <value>The code bits.</value>
        public uint CodeBits
        {
            get
            {
                return this.Code & 0xFFFF0000;
            }
        }
        
        /// <summary>
        /// Sets the code bits.
        /// </summary>
        /// <value>The bit.</value>
        public StatusCode SetCodeBits(uint bits)
        {
           // Only the high 16 bits of bits are used, and the low 16 info bits of this code are
           // kept. For example, 0x80000400 with bits 0x40001234 gives 0x40000400.
           return new StatusCode((this.m_code & 0x0000FFFF) | (bits & 0xFFFF0000), this.m_diagnostics, this.m_nested);
        }

        /// <summary>
        /// Gets the minor code indicating good quality variations.
        /// </summary>
        /// <value>The info bits.</value>
        public uint InfoBits
        {
            get
            {
                return this.Code & 0x0000FFFF;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [structure changed].
        /// </summary>
        /// <value><c>true</c> if [structure changed]; otherwise, <c>false</c>.</value>
        public bool StructureChanged
        {
            get
            {
                return (this.Code & StatusCode.s_StructureChangedBit) != 0;
            }
        }

        /// <summary>
        /// Sets the structure changed.
        /// </summary>
        /// <value><c>true</c> if [structure changed]; otherwise, <c>false</c>.</value>
        public StatusCode SetStructureChanged(bool structureChanged)
        {
            uint code = this.m_code;

            if (structureChanged)
            {
                code |= StatusCode.s_StructureChangedBit;
            }
            else
            {
                code &= ~StatusCode.s_StructureChangedBit;
            }

            return new StatusCode(code, this.m_diagnostics, this.m_nested);
        }

        /// <summary>
        /// Gets a value indicating whether [semantics changed].
        /// </summary>
        /// <value><c>true</c> if [semantics changed]; otherwise, <c>false</c>.</value>
        public bool SemanticsChanged
        {
            get
            {
                return (this.Code & StatusCode.s_SemanticsChangedBit) != 0;
            }
        }

        /// <summary>
        /// Sets the semantics changed.
        /// </summary>
        /// <value><c>true</c> if [semantics changed]; otherwise, <c>false</c>.</value>
        public StatusCode SetSemanticsChanged(bool semanticsChanged)
        {
            uint code = this.m_code;

            if (semanticsChanged)
            {
                code |= StatusCode.s_SemanticsChangedBit;
            }
            else
            {
                code &= ~StatusCode.s_SemanticsChangedBit;
            }

            return new StatusCode(code, this.m_diagnostics, this.m_nested);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [has data value info].
        /// </summary>
        /// <value><c>true</c> if [has data value info]; otherwise, <c>false</c>.</value>
        public bool HasDataValueInfo
        {
            get 
            { 
                return (this.Code & StatusCode.s_DataValueInfoType) != 0; 
            }

            private set {}
        }

        /// <summary>
        /// Sets the has data value info.
        /// </summary>
        /// <value><c>true</c> if [has data value info]; otherwise, <c>false</c>.</value>
        public StatusCode SetHasDataValueInfo(bool hasDataValueInfo)
        {
            uint code = this.m_code;

            if (hasDataValueInfo)
            {
                code |= StatusCode.s_DataValueInfoType;
            }
            else
            {
                code &= ~StatusCode.s_DataValueInfoType;
                // Clearing the data-value-info flag also zeroes the low ten bits, which removes
                // the aggregate, overflow and limit bits along with it. For example, 0x80000583
                // becomes 0x80000100, because the semantics and structure bits above bit 10
                // survive.
                code &= ~0x000003FFu;
            }

            return new StatusCode(code, this.m_diagnostics, this.m_nested);
        }

        /// <summary>
        /// Gets or sets the limit bits.
        /// </summary>
        /// <value>The limit bits.</value>
        public LimitBits LimitBits
        {
            get
            {
                return (LimitBits)(this.Code & StatusCode.s_LimitBits);
            }
        }

        /// <summary>
        /// Sets the limit bits.
        /// </summary>
        /// <value>The limit bits.</value>
        public StatusCode SetLimitBits(LimitBits bits)
        {
            // Setting limit bits always turns on the data-value-info flag. For example, 0x80000000
            // with a limit value of 0x100 gives 0x80000500. The enum value is masked to 0x300
            // without shifting, so LimitBits values must already sit in bits 8 and 9.
            return new StatusCode(((this.m_code | StatusCode.s_DataValueInfoType) & ~StatusCode.s_LimitBits) | ((uint)bits & StatusCode.s_LimitBits), this.m_diagnostics, this.m_nested);
        }

        public bool Overflow
        {
            get
            {
                // The overflow bit only counts when the data-value-info flag is also set. For
                // example, 0x00000080 on its own reports false.
                return (this.Code & StatusCode.s_DataValueInfoType) != 0 && (this.Code & StatusCode.s_OverflowBit) != 0;
            }
        }

        /// <summary>
        /// Sets the overflow bit.
        /// </summary>
        /// <value><c>true</c> if this instance is overflow; otherwise, <c>false</c>.</value>
        public StatusCode SetOverflow(bool overflow)
        {
            uint code = this.m_code;

            // The info-type flag is set even when overflow is being cleared, so SetOverflow(false)
            // still leaves 0x400 set.
            code |= StatusCode.s_DataValueInfoType;

            if (overflow)
            {
                code |= StatusCode.s_OverflowBit;
            }
            else
            {
                code &= ~StatusCode.s_OverflowBit;
            }

            return new StatusCode(code, this.m_diagnostics, this.m_nested);
        }

        /// <summary>
        /// Gets the aggregate bits.
        /// </summary>
        /// <value>The aggregate bits.</value>
        public AggregateBits AggregateBits
        {
            get
            {
                return (AggregateBits)(this.Code & StatusCode.s_AggregateBits);
            }
        }

        /// <summary>
        /// Sets the aggregate bits.
        /// </summary>
        /// <value>The aggregate bits.</value>
        public StatusCode SetAggregateBits(AggregateBits bits)
        {
            // As with the limit bits, the data-value-info flag is forced on. Only the low five
            // bits of the enum value are used. For example, 0x00000000 with aggregate value 0x12
            // gives 0x00000412.
            return new StatusCode(((this.m_code | StatusCode.s_DataValueInfoType) & ~StatusCode.s_AggregateBits) | ((uint)bits & StatusCode.s_AggregateBits), this.m_diagnostics, this.m_nested);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true if the code represents a 'Bad' condition.
        /// </summary>
        public bool IsBad()
        {
            return IsBad(this.m_code);
        }

        /// <summary>
        /// Returns true if the code represents a 'Good' condition.
        /// </summary>
        public bool IsGood()
        {
            return IsGood(this.m_code);
        }

        /// <summary>
        /// Returns true if the code represents a 'Uncertain' condition.
        /// </summary>
        public bool IsUncertain()
        {
            return IsUncertain(this.m_code);
        }

        /// <summary>
        /// Returns a copy of the status code without the additional info string.
        /// </summary>
        /// <returns>The new StatusCode without additional info.</returns>
        public StatusCode WithoutAdditionalInfo()
        {
            if (this.m_diagnostics == null)
            {
                // Without diagnostics there is nothing to strip, and the code and nested list are
                // returned unchanged.
                return new StatusCode(this.m_code, m_diagnostics, this.m_nested);
            }

            var newDiagnostics = new Diagnostics(
                this.m_diagnostics.SymbolicId,
                this.m_diagnostics.NamespaceUri,
                this.m_diagnostics.LocalizedText,
                null,
                this.m_diagnostics.InnerStatus.WithoutAdditionalInfo());
            
            return new StatusCode(this.m_code, newDiagnostics, this.m_nested);
        }
        #endregion
        
        #region Overridden Methods
        /// <summary>
        /// Returns true if the object is a StatusCode with the same error code.
        /// </summary>
        public override bool Equals(object obj)
		{
            if (obj == null)
            {
                return false;
            }

            if (obj is uint)
            {
                return this.Code == (uint)obj;
            }

            if (obj is StatusCode)
            {
                // Equality compares only the 32-bit code, so diagnostics and nested statuses never
                // affect Equals, ==, hashing or ordering.
                return this.Code == ((StatusCode)obj).Code;
            }

            return false;
		}

        /// <summary>
        /// Returns a hash value used when storing the object in a collection.
		/// </summary>
        public override int GetHashCode()
        {
            // This hashes the same as the raw uint, which keeps it consistent with Equals
            // accepting a uint.
            return this.Code.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // A null argument sorts before any status code.
                return 1;
            }

            if (obj is uint)
            {
                    return this.Code.CompareTo((uint)obj);
            }

            if (obj is StatusCode)
            {
                return this.Code.CompareTo(((StatusCode)obj).Code);
            }

            // Types other than null, uint and StatusCode cannot be ordered and throw.
            throw new ArgumentException("obj is not the same type as this instance.");
        }

        /// <summary>
        /// Returns a string containing the symbolic code for the status code.
        /// </summary>
        public string ToString(bool includeDiagnostics)
        {
            if (includeDiagnostics)
            {
                if (m_diagnostics != null)
                {
                    string message = m_diagnostics.ToString();

                    // This uses the StatusCode/uint operator, so an inner status whose code is 0
                    // is left out even if it carries diagnostics. Non-zero inner statuses are
                    // rendered recursively with their own diagnostics.
                    if (m_diagnostics.InnerStatus != 0)
                    {
                        message += " ";
                        message += m_diagnostics.InnerStatus.ToString(true);
                    }

                    // When the diagnostics text comes out empty, this falls back to the symbolic
                    // code form.
                    if (!string.IsNullOrEmpty(message))
                    {
                        return message;
                    }
                }
            }

            return ToString();
        }

        /// <summary>
        /// Returns a string containing the symbolic code for the status code.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }
        #endregion

        #region IFormattable Members
        /// <summary>
        /// Returns a string containing the symbolic code for the status code.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Any non-empty format string throws FormatException. This means composite formatting
            // such as "{0:X}" with a StatusCode argument fails, while "{0}" works.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Returns a string containing the symbolic code for the status code.
        /// </summary>
        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns a string containing the symbolic code for the status code.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void Format(StringBuilder buffer)
        {
            if (StatusCodes.Dictionary.TryGetValue(this.CodeBits, out var description))
            {
                buffer.Append(description.Symbol);
            }
            else
            {
                // An unknown major code is written as its high 16 bits in four hex digits, so
                // 0x80AB0000 gives "0x80AB". Non-zero info bits are appended as ":XXXX", for
                // example ":0400".
                buffer.AppendFormat(CultureInfo.InvariantCulture, "0x{0:X4}", this.CodeBits >> 16);
            }

            if (this.InfoBits != 0)
            {
                buffer.AppendFormat(CultureInfo.InvariantCulture, ":{0:X4}", this.InfoBits);
            }
        }

        public string GetCodeName()
        {
            if (StatusCodes.Dictionary.TryGetValue(this.CodeBits, out var description))
            {
                return description.Symbol;
            }

            // Unlike Format, this prints all eight hex digits of the major code, for example
            // "0x80AB0000", and never includes the info bits.
            return string.Format(CultureInfo.InvariantCulture, "0x{0:X8}", this.CodeBits);
        }
        #endregion


        public static bool IsBad(StatusCode statusCode)
        {
            return IsBad(statusCode.Code);
        }

        public static bool IsBad(uint code)
        {
            // The top two bits select the severity: 00 is good, 01 is uncertain and 10 is bad. A
            // code with both bits set, such as 0xC0000000, is neither good, bad nor uncertain, so
            // every IsNot* check returns true for it.
            return (code & 0xC0000000) == 0x80000000;
        }
        
        public static bool IsNotBad(StatusCode statusCode)
        {
            return IsNotBad(statusCode.Code);
        }

        public static bool IsNotBad(uint code)
        {
            return (code & 0xC0000000) != 0x80000000;
        }

        public static bool IsUncertain(StatusCode statusCode)
        {
            return IsUncertain(statusCode.Code);
        }
        
        public static bool IsUncertain(uint code)
        {
            return (code & 0xC0000000) == 0x40000000;
        }

        public static bool IsNotUncertain(StatusCode statusCode)
        {
            return IsNotUncertain(statusCode.Code);
        }

        public static bool IsNotUncertain(uint code)
        {
            return (code & 0xC0000000) != 0x40000000;
        }

        public static bool IsGood(StatusCode statusCode)
        {
            return IsGood(statusCode.Code);
        }

        public static bool IsGood(uint code)
        {
            return (code & 0xC0000000) == 0;
        }

        public static bool IsNotGood(StatusCode statusCode)
        {
            return IsNotGood(statusCode.Code);
        }

        public static bool IsNotGood(uint code)
        {
            return (code & 0xC0000000) != 0x00000000;
        }
        
        #region Conversion Operators
        /// <summary>
        /// Implicitly converts the code to a StatusCode.
        /// </summary>
        public static implicit operator StatusCode(uint code)
        {
            return new StatusCode(code);
        }
        #endregion

        #region Operator Overloads
        /// <summary>
		/// Returns whether two codes have the same value.
		/// </summary>    
		public static bool operator==(StatusCode code1, StatusCode code2)
		{
			return code1.Code == code2.Code;
		}

		/// <summary>
		/// Returns whether two codes have different value.
		/// </summary>    
		public static bool operator!=(StatusCode code1, StatusCode code2)
		{
			return code1.Code != code2.Code;
		}

        /// <summary>
        /// Returns whether a code and an integer have the same value.
        /// </summary>    
        public static bool operator ==(StatusCode code1, uint code2)
        {
            return code1.Code == code2;
        }

        /// <summary>
        /// Returns whether a code an an integer have different value.
        /// </summary>    
        public static bool operator !=(StatusCode code1, uint code2)
        {
            return code1.Code != code2;
        }
        #endregion
	}

    [CollectionDataContract(Name = "ListOfStatusCode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "StatusCode")]
    public class StatusCodeCollection : List<StatusCode>, ICloneable
    {
        public StatusCodeCollection()
        {
        }
        
        public StatusCodeCollection(IEnumerable<StatusCode> values)
            : base(values)
        {
        }
        
        public StatusCodeCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StatusCodeCollection(StatusCode[] values)
        {
            // A null array converts to an empty collection rather than to null.
            if (values != null)
            {
                return new StatusCodeCollection(values);
            }

            return new StatusCodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator StatusCode[](StatusCodeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to an empty array rather than to null.
            return Array.Empty<StatusCode>();
        }

        /// <summary>
        /// Make a deep copy of the list.
        /// </summary>
        public object Clone()
        {
            // The new list holds copies of the struct values, but the Diagnostics objects and
            // nested lists they reference are the same instances as in the source.
            return new StatusCodeCollection(this);
        }
    }

    /// <summary>
	/// A exceptions raised with status codes.
	/// </summary>
    [Serializable]
	public class StatusException : ApplicationException
    {
        public StatusCode StatusCode { get; }
        public string SymbolicId => this.StatusCode.Diagnostics?.SymbolicId;
        public string NamespaceUri => this.StatusCode.Diagnostics?.NamespaceUri;
        public LocalizedText LocalizedText => this.StatusCode.Diagnostics?.LocalizedText;
        public string AdditionalInfo => this.StatusCode.Diagnostics?.AdditionalInfo;
        /// <summary>
        /// With no diagnostics the inner status is reported as code 0.
        /// </summary>
        public StatusCode InnerStatus => this.StatusCode.Diagnostics?.InnerStatus ?? 0;

        /// <summary>
        /// The exception message is the status Message, which falls back to the dictionary text or
        /// a generic text when there are no diagnostics.
        /// </summary>
        public StatusException(StatusCode status) : base(status.Message)
        {
            this.StatusCode = status;
        }
        
        /// <summary>
		/// Initializes the exception with a code.
		/// </summary>
		public StatusException(uint code, string message, params object[] args) : base(Format(message, args))
        {
            // The raw message and args are passed on, and the StatusCode constructor formats them
            // itself, matching the formatting done for the base message.
            this.StatusCode = new StatusCode(code, message, args);
        }

        /// <summary>
        /// Initializes the exception with a default code and the error message associated with a .NET exception when the exception
        /// does not specify one.
		/// </summary>
		public StatusException(Exception e, uint defaultCode) : base(e.Message, e)
        {
            // The exception message is passed with no args, so it is never run through
            // String.Format. The original code and diagnostics end up as the inner status.
            this.StatusCode = new StatusCode(e, defaultCode, e.Message, Array.Empty<object>());
        }

        /// <summary>
        /// Initializes the value with a default code and the error message associated with a .NET exception when the exception
        /// does not specify one.
		/// </summary>
		public StatusException(Exception e, uint defaultCode, string message, params object[] args) : base(Format(message, args), e)
        {
            // base.Message is already the formatted text, so it is passed with no args to keep it
            // from being formatted a second time. Braces produced by the first formatting would
            // otherwise make String.Format throw.
            this.StatusCode = new StatusCode(e, defaultCode, base.Message, Array.Empty<object>());
        }

        private static string Format(string format, params object[] args)
        {
            // Without args the text is returned unchanged, so literal braces do not throw.
            if (args == null || args.Length == 0)
            {
                return format;
            }

            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }

    public class ExternalStatusException : StatusException
    {
        public ExternalStatusException(StatusCode status) : base(status) { }
        public ExternalStatusException(uint code, string message, params object[] args) : base(code, message, args) { }
        public ExternalStatusException(Exception e, uint defaultCode) : base(e, defaultCode) { }
        public ExternalStatusException(Exception e, uint defaultCode, string message, params object[] args) : base(e, defaultCode, message, args) { }
    }
    
    [CollectionDataContract(Name = "ListOfString", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "String")]
	public class StringCollection : List<string>, ICloneable
    {
        #region Constructors
        /// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public StringCollection() {}
		
		/// <summary>
		/// Initializes the collection with an IEnumerable.
		/// </summary>
		public StringCollection(IEnumerable<string> values) :  base(values)
		{
		}

		/// <summary>
		/// Initializes the collection with a capacity.
		/// </summary>
		public StringCollection(int capacity) : base(capacity) {}
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StringCollection(string[] values)
        {
            if (values != null)
            {
                return new StringCollection(values);
            }

            return new StringCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator string[] (StringCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return Array.Empty<string>();
        }

        /// <summary>
		/// Make a deep copy of the list.
		/// </summary>
        public object Clone()
        {
            // Strings are immutable, so copying the list is enough to make it independent of the
            // source.
            return new StringCollection(this);
        }
        #endregion
    }
}
