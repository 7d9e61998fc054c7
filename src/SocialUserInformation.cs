/*
 * Identifies a user as a network plus a user id. Equality is by value, so two instances with the
 * same pair match as dictionary keys, under Equals and under ==.
 */
using System.Collections.Generic;

public class SocialUserInformation : System.IEquatable<SocialUserInformation> {
    public enum SocialNetworkIdentifier {
		FACEBOOK,
		GOOGLEPLAY,
		GAMECENTER,
		WECHAT
	}

	/// <summary>
	/// Both values are set only here, so an instance's hash stays fixed while it serves as a
	/// dictionary key.
	/// </summary>
	public SocialUserInformation(SocialNetworkIdentifier networkId, string userId) {
		this.NetworkId = networkId;
		this.UserID = userId;
	}

	public string UserID { get; private set; }
	public SocialNetworkIdentifier NetworkId { get; private set; }

	public override int GetHashCode() {
		// UserID's own GetHashCode is called, so hashing needs a non-null UserID. The network is
		// folded in so the same id on two networks usually hashes apart.
		return UserID.GetHashCode() * 37 + NetworkId.GetHashCode();
	}

	public override bool Equals(object o) {
		SocialUserInformation other = o as SocialUserInformation;

		if(other == null)
			return false;

		return Equals(other);
	}

	public bool Equals(SocialUserInformation other) {
		if(System.Object.ReferenceEquals(other, null))
			return false;
		if(System.Object.ReferenceEquals(this, other))
			return true;
		if(NetworkId != other.NetworkId)
			return false;
		if(!EqualityComparer<string>.Default.Equals(UserID, other.UserID))
			return false;
		return true;
	}

	/// <summary>
	/// Null on both sides is equal and null on one side is not. Otherwise Equals compares contents,
	/// so == here is not a reference check.
	/// </summary>
	public static bool operator ==(SocialUserInformation left, SocialUserInformation right) {
		if(System.Object.ReferenceEquals(left, null)) {
			if(System.Object.ReferenceEquals(right, null)) {
				return true;
			} else {
				return false;
			}
		}

		return left.Equals(right);
	}

	public static bool operator !=(SocialUserInformation left, SocialUserInformation right) {
		return !(left == right);
	}
}
