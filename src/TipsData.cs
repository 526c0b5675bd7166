/// <summary>
/// Tipsのデータ管理
/// </summary>
public class TipsData {
	/// <summary>
	/// The public lowercase fields match the JSON names so that LitJson's JsonMapper can fill them,
	/// and the capitalized properties are read-only views of those same fields.
	/// </summary>
	public string tips_version;
	public string sort_type;
	public string change_type;
	public TipsDetailData[] tips;

	public string Tips_version {
		get { return tips_version; }
	}
	public string Sort_type {
		get { return sort_type; }
	}
	public string Change_type {
		get { return change_type; }
	}
	public TipsDetailData[] Tips {
		get { return tips; }
	}
}

public class TipsDetailData {
	public int no;
	/// <summary>
	/// TipsLabel shows a tip for disp_sec seconds before it picks another, and it displays message
	/// as the tip text.
	/// </summary>
	public double disp_sec;
	public int weight;
	public string message;

	public int No {
		get { return no; }
	}
	public double Disp_sec {
		get { return disp_sec; }
	}
	public int Weight {
		get { return weight; }
	}
	public string Message {
		get { return message; }
	}
}
