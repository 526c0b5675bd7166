using UnityEngine;
using System.Collections.Generic;

// 「isActive」である間は処理を継続して、アクティブに関係なく更新していく必要があるため
// Updateの処理でmActiveのチェック処理（完全上書き）
// （※Resetでmtextをリセットする必要があるので更新はしない想定）
public class CustomTypewriterEffect : MonoBehaviour
{
	/// <summary>
	/// Current typewriter effect. Only valid during callbacks sent out by the typewriter effect.
	/// 現行のタイプライター・エフェクト。タイプライター・エフェクト、コールバックの間だけ有効デス。
	/// </summary>

	static public CustomTypewriterEffect current;

	/// <summary>
	/// Characters per second.
	/// </summary>

	public int charsPerSecond = 10;

	/// <summary>
	/// Fading in makes the letters appear sequentially by simply fading them in.
	/// </summary>

	public float fadeInTime = 0f;

	/// <summary>
	/// Adds a delay on the occurrence of a period, exclamation and question mark punctuation characters
	/// </summary>

	public float delayOnPeriod = 0f;

	/// <summary>
	/// Adds a delay on the occurrence of the new-line character, allowing for proper scroll view operation
	/// </summary>
	public float delayOnNewLine = 0f;

	/// <summary>
	/// Below this scroll view will be told to restrict the bounds calculations to visible panel bounds
	/// </summary>

	public UIScrollView scrollView;

	/// <summary>
	/// Event delegates called when the typing has finished.
	/// </summary>

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>
	/// Fit to dimension.
	/// </summary>

	public bool keepFullDimensions = false;

	UILabel mLabel;
	int mCurrentOffset = 0;
	float mNextChar = 0f;
	string mFullText = "";
	bool mReset = true;
	bool mActive = false;
	bool mStop = true;

	BetterList<FadeEntry> mFade = new BetterList<FadeEntry>();

	struct FadeEntry
	{
		public int index;
		public string text;
		public float alpha;
	}

    /// <summary>
    /// 稼働状態がどうか
    /// </summary>
    public bool isActive
    {
        get { return this.mActive; }
    }

    /// <summary>
    /// 停止状態がどうか
    /// </summary>
    public bool isStop
    {
        get { return this.mStop; }
    }

	/// <summary>
	/// Reset the effect, starting from the beginning.
	/// </summary>

	public void ResetToBeginning () { mReset = true; }

	/// <summary>
	/// Restart the effect from the beginning.
	/// </summary>
    public void ReStart()
    {
        this.mReset = true;
        this.mActive = true;
        // Runs Update at once so the reset and the first characters happen this frame rather than
        // the next.
        this.Update();
    }

    /// <summary>
    /// Pause the effect.
    /// </summary>
    public void Stop()
    {
        this.mStop = true;
        this.mActive = false;
    }

    public void StopEnd()
    {
        this.mStop = false;
        this.mActive = true;
        // Resuming moves the next-character time to now, so time spent stopped is not caught up in
        // one burst.
        this.mNextChar = RealTime.time;
    }

	/// <summary>
	/// Immediately finish the typewritting process.
	/// </summary>

	public void Finish ()
	{
		if (this.mActive)
		{
			this.mActive = false;

			// If Update has not run since a reset, mFullText and mLabel are not loaded yet, so the
			// label is left as it is.
			if (!this.mReset)
			{
				this.mCurrentOffset = this.mFullText.Length;
				this.mFade.Clear();
				this.mLabel.text = this.mFullText;
			}
			
			if(this.keepFullDimensions && this.scrollView != null){
				this.scrollView.UpdatePosition();
			}

			// current is set only while onFinished runs.
			current = this;
			EventDelegate.Execute(onFinished);
    		current = null;
		}
	}

	/// <summary>
	/// Automatically reset the typewriter on enable.
	/// </summary>

	void OnEnable () { mReset = true; mActive = true; }


	/// <summary>
	/// Advance the typewriter effect.
	/// タイプライター・エフェクト対応
	/// </summary>

	void Update ()
	{
        if(!this.mActive)
        {
            return;
        }

		if (this.mReset)
		{
			this.mCurrentOffset = 0;
			this.mReset = false;
			mLabel = GetComponent<UILabel>();
			// processedText is used so offsets match the text the label actually renders.
			mFullText = mLabel.processedText;
			this.mFade.Clear();
			this.mNextChar = RealTime.time;
			this.mStop = false;

            if(this.keepFullDimensions && this.scrollView != null)
            {
				this.scrollView.UpdatePosition();
			}
		}

		// If we're not paused, advance the typewriter
		while (this.mCurrentOffset < this.mFullText.Length && this.mNextChar <= RealTime.time)
		{
            // 停止処理
            if (this.mStop == true)
            {
                return;
            }

            int textLength = this.mCurrentOffset;

			// Periods are often used ending punctuation. Make a pause at the end of the sentence.
			this.charsPerSecond = Mathf.Max(1, this.charsPerSecond);

			// Automatically skip symbols
			while (NGUIText.ParseSymbol(mFullText, ref mCurrentOffset)) { }

			// Advance the counter
			if (mCurrentOffset < mFullText.Length) mCurrentOffset++;

			float delay = 1f / this.charsPerSecond;
			char c = (textLength < mFullText.Length ? mFullText[textLength] : '\n');

			if (c == '\n')
			{
                delay += delayOnNewLine;
			}
			else if (textLength + 1 == mFullText.Length || mFullText[textLength + 1] <= ' ')
			{
                if (c == '.')
                {
                    // An ellipsis gets a triple pause, e.g. 10 chars/s and delayOnPeriod 0.2 give
                    // 0.1 + 0.6 = 0.7 seconds.
                    if (textLength + 2 < mFullText.Length && mFullText[textLength + 1] == '.' && mFullText[textLength + 2] == '.')
                    {
                        delay += this.delayOnPeriod * 3;
                        textLength += 2;
                    }
                    else
                    {
                        delay += this.delayOnPeriod;
                    }
                }
                else if (c == '!' || c == '?')
                {
                    delay += this.delayOnPeriod;
                }
			}

			if (mNextChar == 0f)
			{
				mNextChar = RealTime.time + delay;
			}
			else
			{
				// Adding to the previous deadline rather than to now keeps the rate steady on slow
				// frames, so several characters can appear in one frame.
				this.mNextChar += delay;
			}

			// Fading in characters sequentially
			if (this.fadeInTime != 0f)
			{
                FadeEntry ent = new FadeEntry();
                ent.index = textLength;
                ent.text = this.mFullText.Substring(textLength, this.mCurrentOffset - textLength);
                ent.alpha = 0f;
                this.mFade.Add(ent);
			}
			else
			{
				// With keepFullDimensions the untyped rest follows "[00]", a zero-alpha tag, so it
				// stays invisible but still takes up layout and the label size does not change.
				mLabel.text = this.keepFullDimensions ? this.mFullText.Substring(0, this.mCurrentOffset) + "[00]" + this.mFullText.Substring(this.mCurrentOffset) : this.mFullText.Substring(0, this.mCurrentOffset);
				
				if(!this.keepFullDimensions && this.scrollView != null){
					this.scrollView.UpdatePosition();
				}
			}
		}
		
		// Fade in existing characters
		if (this.mFade.size != 0)
		{
			int i = 0;

            while (i < this.mFade.size)
            {
                FadeEntry ent = this.mFade[i];
                // For example, a 0.5-second fade at 60 fps adds about 0.033 per frame and reaches
                // full alpha after about 30 frames.
                ent.alpha += RealTime.deltaTime / this.fadeInTime;

                if (ent.alpha < 1f)
                {
                    this.mFade[i] = ent;
                    ++i;
                }
                else
                {
                    // i is not advanced here because the next entry shifts into slot i.
                    this.mFade.RemoveAt(i);
                }
            }
            if (this.mFade.size == 0)
            {
                mLabel.text = this.keepFullDimensions ? this.mFullText.Substring(0, this.mCurrentOffset) + "[00]" + this.mFullText.Substring(this.mCurrentOffset) : this.mFullText.Substring(0, this.mCurrentOffset);
            }
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                for (i = 0; i < this.mFade.size; ++i)
                {
                    FadeEntry ent = this.mFade[i];
                    // Text before the first fading entry is fully shown, and each fading chunk
                    // gets its own alpha tag.
                    if (i == 0) sb.Append(this.mFullText.Substring(0, ent.index));

                    sb.Append('[');
                    sb.Append(NGUIText.EncodeAlpha(ent.alpha));
                    sb.Append(']');
                    sb.Append(ent.text);
                }

                if (this.keepFullDimensions)
                {
                    sb.Append("[00]");
                    sb.Append(this.mFullText.Substring(this.mCurrentOffset));
                }
                mLabel.text = sb.ToString();
            }
        }
        else if (this.mCurrentOffset == this.mFullText.Length)
        {
            current = this;
            EventDelegate.Execute(this.onFinished);
            current = null;
            this.mActive = false;
        }
	}
}
