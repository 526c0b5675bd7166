/// <summary>
/// 通信クラス
/// </summary>
public class ConnectErrorCheckUtility
{
	/// <summary>
	/// アイテムBOX受取の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check302Error()
	{
		// flag stays false whenever a listed code matched and a dialog opened; only the final else
		// sets it, so true means none of the codes applies.
		bool flag = false;

		// Codes are tested in order and the chain stops at the first match, so at most one dialog
		// opens per call; the empty blocks exist only to end the else-if chain.
		if(CheckError(ContentData.EnumConnectionErrorCode._302_ITEMBOX_NOT_ENOUGH, "確認", "アイテムBOXに空きがありません。\n空きをつくってください。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._302_STAMINA_MAX, "確認", "スタミナがMAXのため\n受け取りできません。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// ランキング参加の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check303Error()
	{
		// Returns false after showing the already-registered or out-of-period dialog, and true
		// otherwise.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._303_RANKING_ALREADY_SELECT, "確認", "既に登録済みです。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._303_RANKING_TERM_END, "確認", "ランキング受付期間外です。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// フレンド申請門の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check306Error()
	{
		// Either friend-limit code, whether the user's own or the partner's, opens a dialog and
		// makes this return false.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._306_MY_FRIEND_MAX, "確認", "フレンド数がいっぱいです。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._306_PARTNER_FRIEND_MAX, "確認", "相手のフレンド数がいっぱいの為\n申請できませんでした。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// 売却の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check308Error()
	{
		// Selling is refused for favorite or equipped items; true means neither code is set.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._308_FAVORITE_SELL, "確認", "お気に入り設定されているアイテムは\n売却できません。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._308_EQUIPMENT_ITEM, "確認", "装備中のアイテムは売却できません。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// 推しグッズの子変換チェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check309Error()
	{
		// Four codes are checked in sequence, and the first one that matches is the only dialog
		// shown.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._309_GOODS_GRADEUP, "確認", "推しグッズはグレードアップできません。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._309_GOODS_NODELETE, "確認", "選択された推しグッズは使用できません。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._309_COSTUME_MAX_LEVEL, "確認", "選択された衣装は最大レベルです。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._309_NO_SMILE, "確認", "スマイルハートが足りません。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// フレンドの通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check313Error()
	{
		// Same two checks and messages as Check306Error, using the 313 codes.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._313_MY_FRIEND_MAX, "確認", "フレンド数がいっぱいです。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._313_PARTNER_FRIEND_MAX, "確認", "相手のフレンド数がいっぱいの為\n申請できませんでした。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// ガチャの通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check315Error()
	{
		// A shortage of either crystals or smile hearts shows its own dialog and returns false.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._315_NO_CRYSTAL, "確認", "クリスタルが足りません。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._315_NO_SMILE, "確認", "スマイルハートが足りません。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// フレンドリクエストの通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check317Error()
	{
		// Single-code check titled エラー rather than 確認; its message asks the user to retry with a
		// better connection.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._317_FRIEND_REQUEST_ERROR, "エラー", "フレンドの更新時にエラーが発生しました。\n通信環境の良いところで再度お試し下さい。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// ステータス更新の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check318Error()
	{
		// Single-code check for the status update; its message also asks the user to retry.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._318_STATUS_ALREADY_ON, "エラー", "ステータスの更新時にエラーが発生しました。\n通信環境の良いところで再度お試し下さい。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// 衣装着用の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check319Error()
	{
		// Fitting fails on mismatched parts or on a costume the user does not own.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._319_PARTS_NOFIT, "確認", "選択されたパーツが一致しません。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._319_COSTUME_NOT_HAVE, "確認", "選択された衣装は所持していません。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// スキ取得の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check321Error()
	{
		// True unless the crystal-full code is set.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._321_CRYSTAL_MAX, "確認", "クリスタルがいっぱいです。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// ユーザー情報取得の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check351Error()
	{
		// A name change is refused either by the 30-day limit or by a banned word in the name.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._351_NOT_CHANGE_TERM, "確認", "名前の変更は３０日に一度だけ\n変更可能です。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._351_NG_CHAR, "確認", "お名前に禁止ワードが含まれています。\n再度お名前の入力をお願いします。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// スタミナ使用の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check352Error()
	{
		// True unless stamina is short; the message states the recovery rate shown to the user.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._352_STAMINA_NOT_ENOUGH, "確認", "スタミナが足りません。\nスタミナは2分で1回復します。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// スタミナ回復の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check354Error()
	{
		// True unless crystals are short for stamina recovery.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._354_CRYSTAL_NOT_ENOUGH, "確認", "クリスタルが足りません。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// 課金結果更新の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check355Error()
	{
		// AccountUtility.apiCallback depends on this result: only true lets it send the payment
		// event, clear account data and run its action.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._355_CRYSTAL_CHARGE_NOT_MATCH, "エラー", "課金情報が見つかりません。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// アイテムスロットアップの通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check356Error()
	{
		// True unless crystals are short for the slot upgrade.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._356_CRYSTAL_NOT_ENOUGH, "確認", "クリスタルが足りません。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// 衣装レベルアップの通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check357Error()
	{
		// True unless crystals are short for the costume level-up.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._357_CRYSTAL_NOT_ENOUGH, "確認", "クリスタルが足りません。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// ゲスト引き継ぎ応答の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check401Error()
	{
		// A guest transfer fails on a mismatched code or an expired one.
		bool flag = false;

		if(CheckError(ContentData.EnumConnectionErrorCode._401_CODE_NOT_ACCORD, "エラー", "コードが正しくありません。\n正しいコードを再入力お願いします。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._401_NOT_INPUT_TERM, "エラー", "入力されたコードは\n有効期限が過ぎています。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// アカウント登録応答の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check402Error()
	{
		// Account registration checks only for a banned word in the name.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._402_NG_CHAR, "確認", "お名前に禁止ワードが含まれています。\n再度お名前の入力をお願いします。")){
		}
		else {
			flag = true;
		}
		
		return flag;
	}

	/// <summary>
	/// シリアル送信の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check404Error()
	{
		// Three serial-code results are tested in order; the first uses the エラー title and the
		// other two use 確認.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._404_SERIAL_NOT_ACCORD, "エラー", "コードが正しくありません。\n正しいコードを再入力お願いします。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._404_SERIAL_ALREADY_GET, "確認", "入力されたコードの特典は\n既に取得済みです。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._404_SERIAL_ALREADY_COMP, "確認", "入力されたコードは有効期限外です。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// 紹介者登録の通信エラーチェック
	/// </summary>
	/// <returns>bool</returns>
	public static bool Check405Error()
	{
		// An invitation code fails when it does not match or when its invitation limit is reached.
		bool flag = false;
		
		if(CheckError(ContentData.EnumConnectionErrorCode._405_SERIAL_NOT_ACCORD, "エラー", "コードが正しくありません。\n正しいコードを再入力お願いします。")){
		}
		else if (CheckError(ContentData.EnumConnectionErrorCode._405_SERIAL_ALREADY_COMP, "確認", "入力されたコードは\n招待数上限に達しています。")){
		}
		else {
			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// 共通のエラーハンドラ
	/// </summary>
	/// <returns>bool</returns>
	private static bool CheckError(ContentData.EnumConnectionErrorCode code, string title, string message){

		// Compares the stored user error code with the enum's integer value; a match opens a
		// default error dialog with no callback and returns true, which callers read as already
		// handled.
		if(DataManager.GetUserErrorData().ErrorCode == (int)code)
		{
			DialogUtil.OpenDefaultDialogError(title, message, null);
			return true;
		}
		return false;
	}
}
