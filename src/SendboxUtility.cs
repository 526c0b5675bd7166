/// <summary>
/// メールボックス（お知らせ・メール）の共通定義
/// </summary>
public class SendboxUtility
{
	/// <summary>
	/// メールの状態（サーバーの値、ContentData.EnumMailStatusFlagと同じ）
	/// </summary>
	public enum MailState : short
	{
		/// <summary>
		/// UserInfoData compares flag_state with these values cast to short, so they must keep the
		/// server's numbers.
		/// </summary>
		Novelty		= ContentData.EnumMailStatusFlag.StatusNew,		//!< 新着
		UncheckGet	= ContentData.EnumMailStatusFlag.StatusNoread,	//!< 未読（未受取）
		Decided		= ContentData.EnumMailStatusFlag.StatusRead,	//!< 既読（受取済み）
		Keep		= ContentData.EnumMailStatusFlag.StatusKeep,	//!< 保存
		Deletion	= ContentData.EnumMailStatusFlag.StatusDelete,	//!< 削除
	}
}
