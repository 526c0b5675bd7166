/*
 * Cycles a UISprite through numbered frame sprites, changing the name every 0.2 seconds until
 * StopAnimation stops the stored coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// カスタムスプライトアニメーション
/// </summary>
public class CustomSpriteAnimation : MonoBehaviour
{
    private IEnumerator _coroutine = null;

    /// <summary>
    /// アニメーション開始
    /// </summary>
    public void StartAnimation(int startIndex, int max, string prefix)
    {
        // Stores the enumerator so StopAnimation can stop this exact run.
        this._coroutine = this.updateAnimation(startIndex, max, prefix);

        StartCoroutine(this._coroutine);
    }

    /// <summary>
    /// アニメーション終了
    /// </summary>
    public void StopAnimation()
    {
        if (this._coroutine != null)
        {
            StopCoroutine(this._coroutine);
        }
    }

    /// <summary>
    /// アニメーション更新処理
    /// </summary>
    private IEnumerator updateAnimation(int startIndex, int max, string prefix)
    {
        UISprite sprite = base.GetComponent<UISprite>();
        if (sprite == null)
        {
            yield break;
        }

        while (true)
        {
            // Index is zero-padded to two digits, e.g. prefix "walk" and index 3 give "walk03".
            sprite.spriteName = prefix + "" + startIndex.ToString("00");

            startIndex++;
            if (startIndex > max)
            {
                // Wraps to 1 rather than to startIndex, e.g. start 0 with max 3 shows 00, 01, 02,
                // 03, 01, 02, 03, and so on.
                startIndex = 1;
            }

            yield return new WaitForSeconds(0.2f);
        }
    }
}
