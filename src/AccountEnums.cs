/// <summary>
/// Account origin kinds and player genders, each with zero as the unset default.
/// </summary>
public enum AccountType {
	ANONYMOUS=0,
	QQ=1,
	WEIXIN=2,
}

public enum Gender {
	UNKNOW=0,
	MALE=1,
	FEMALE=2,
}
