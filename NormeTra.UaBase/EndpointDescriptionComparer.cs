/*
 * Gives EndpointDescription value equality, so endpoints can be compared, deduplicated or used as
 * keys in hash-based collections. Equals checks the security level, mode and policy, the URL, the
 * server application URI, the certificate, the user token policies in order, and the transport
 * profile, stopping at the first difference. GetHashCode mixes only fields that Equals also
 * compares, so a difference there can only make the two disagree in one direction.
 */
#region Using Directives
using System;
using System.Collections.Generic;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    /// <summary>
    /// A custom comparer for EndpointDescription.
    /// </summary>
    public class EndpointDescriptionComparer : IEqualityComparer<EndpointDescription>
    {
        #region IEqualityComparer<EndpointDescription> Members

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(EndpointDescription? x, EndpointDescription? y)
        {
            // The same reference, including both being null, counts as equal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // Only one of the two is null here, because the reference check above already caught
            // both being null.
            if (x == null || y == null)
            {
                return false;
            }

            if (x.SecurityLevel != y.SecurityLevel)
            {
                return false;
            }

            if (x.SecurityMode != y.SecurityMode)
            {
                return false;
            }

            if (x.SecurityPolicyUri != y.SecurityPolicyUri)
            {
                return false;
            }

            if (x.EndpointUrl != y.EndpointUrl)
            {
                return false;
            }

            // With the null-conditional operator, a missing Server acts like a null
            // ApplicationUri, so an endpoint without Server matches one whose Server has no
            // ApplicationUri.
            if (x.Server?.ApplicationUri != y.Server?.ApplicationUri)
            {
                return false;
            }

            // The certificates are compared through TypeUtils.IsEqual instead of by array
            // reference.
            if (!TypeUtils.IsEqual(x.ServerCertificate, y.ServerCertificate))
            {
                return false;
            }

            // The token policies must match one by one in the same order, so a reordered list
            // counts as different.
            if (!CompareUserTokenPolicies(x.UserIdentityTokens, y.UserIdentityTokens))
            {
                return false;
            }

            if (x.TransportProfileUri != y.TransportProfileUri)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The System.Object for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(EndpointDescription obj)
        {
            // Each field is folded in as hash * 23 + fieldHash, and overflow wraps in the default
            // unchecked context; for example, with a SecurityLevel hash of 3, the first step gives
            // 17 * 23 + 3 = 394.
            int hashCode = 17;

            hashCode = hashCode * 23 + obj.SecurityLevel.GetHashCode();
            hashCode = hashCode * 23 + obj.SecurityMode.GetHashCode();

            // Null fields are skipped instead of being hashed, so two endpoints that differ only
            // in which field is null can still collide.
            if (obj.SecurityPolicyUri != null)
            {
                hashCode = hashCode * 23 + obj.SecurityPolicyUri.GetHashCode();
            }

            if (obj.EndpointUrl != null)
            {
                hashCode = hashCode * 23 + obj.EndpointUrl.GetHashCode();
            }

            if (obj.Server?.ApplicationUri != null)
            {
                hashCode = hashCode * 23 + obj.Server.ApplicationUri.GetHashCode();
            }

            if (obj.ServerCertificate != null)
            {
                // System.HashCode hashes the certificate bytes by content, so equal bytes in
                // different arrays give the same value. Its seed is random for each process, so
                // this hash must not be persisted or compared across processes.
                var certificateHash = new HashCode();
                certificateHash.AddBytes(obj.ServerCertificate);
                hashCode = hashCode * 23 + certificateHash.ToHashCode();
            }

            if (obj.UserIdentityTokens != null)
            {
                // Only the number of token policies is hashed, not their content, so lists with
                // the same length collide and Equals has to decide.
                hashCode = hashCode * 23 + obj.UserIdentityTokens.Count.GetHashCode();
            }

            if (obj.TransportProfileUri != null)
            {
                hashCode = hashCode * 23 + obj.TransportProfileUri.GetHashCode();
            }

            return hashCode;
        }
        #endregion

        /// <summary>
        /// Returns true for the same reference, false if only one is null or the counts differ, and
        /// otherwise compares items at the same position with IsEqual.
        /// </summary>
        private static bool CompareUserTokenPolicies(UserTokenPolicyCollection left, UserTokenPolicyCollection right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left == null || right == null)
            {
                return false;
            }

            if (left.Count != right.Count)
            {
                return false;
            }

            for (int ii = 0; ii < left.Count; ii++)
            {
                if (!left[ii].IsEqual(right[ii]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
#pragma warning restore 1591
