/*
 * Switches a debug character display between a set of SD animators and one full model animator,
 * activating only the set for the current mode and playing one clip on it from a given position.
 * Create turns SD mode on and caches the clip name and length from the first SD animator's current
 * layer-0 state. PlayAnim repeats that lookup while the name is still empty. SetVisible and
 * ChangeMode toggle which objects are active, then play or freeze the animators.
 */
using UnityEngine;

public class DebugModelLoader : MonoBehaviour
{
    
    /// <summary>
    /// デバッグ用SDモデル
    /// </summary>
    public Animator[] m_SDModels;
    /// <summary>
    /// デバッグ用モデル
    /// </summary>
    public Animator m_Model;
    /// <summary>
    /// モデルSD表示フラグ
    /// </summary>
    public bool BlnSDMode { get; set; }
    /// <summary>
    /// 失敗
    /// </summary>
    private bool BlnFailed { get; set; }
    /// <summary>
    /// 再生中アニメ名
    /// </summary>
    private string _strAnimName = string.Empty;
    /// <summary>
    /// アニメ長さ（seconds）
    /// </summary>
    private float _fltAnimLength = 0f;

    public void Create(MusicData data)
    {
        // Every Create resets to SD mode and clears the failure flag, even when there are no SD
        // animators.
        BlnSDMode = true;
        BlnFailed = false;
        if (m_SDModels == null || m_SDModels.Length <= 0)
        {
            return;
        }
        // The clip name and length come only from the first SD animator and stay unset if it has
        // no clip playing on layer 0.
        if (m_SDModels[0].GetCurrentAnimationClipState(0).Length > 0)
        {
            _strAnimName = m_SDModels[0].GetCurrentAnimationClipState(0)[0].clip.name;
            _fltAnimLength = m_SDModels[0].GetCurrentAnimatorStateInfo(0).length;
        }
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// アニメ再生
    /// </summary>
    public void PlayAnim(float frame = 0f)
    {
        // Retries the lookup that Create does, for calls made before the first SD animator had a
        // clip state.
        if (string.IsNullOrEmpty(_strAnimName))
        {
            if (m_SDModels == null || m_SDModels.Length <= 0)
            {
                return;
            }
            if (m_SDModels[0].GetCurrentAnimationClipState(0).Length > 0)
            {
                _strAnimName = m_SDModels[0].GetCurrentAnimationClipState(0)[0].clip.name;
                _fltAnimLength = m_SDModels[0].GetCurrentAnimatorStateInfo(0).length;
            }
        }
        // Without a name there is nothing to play. After this check the frame is divided by the
        // clip length, so it must use the same unit. For example, frame 1.5 with length 3 starts
        // at 0.5, and 0 or less starts at the beginning.
        if (string.IsNullOrEmpty(_strAnimName)) { return; }
        if (m_Model == null) { return; }

        // モデルアニメーション長さ
        if (_fltAnimLength <= 0f) { _fltAnimLength = m_Model.GetCurrentAnimatorStateInfo(0).length; }
        // 再生位置normalize
        var normTime = frame <= 0 ? 0f : frame / _fltAnimLength;

        DebugLog.Default(_strAnimName + "/" + normTime);
        
        // In SD mode the full model is frozen and each non-null SD animator restarts at the same
        // position. Otherwise the SD animators are frozen and the full model plays.
        if (BlnSDMode)
        {
            if (m_Model != null)
            {
                m_Model.speed = 0f;
            }
            for (int i = 0; i < m_SDModels.Length; i++)
            {
                if (m_SDModels[i] == null)
                {
                    continue;
                }
                m_SDModels[i].speed = 1;
                m_SDModels[i].Play(_strAnimName, 0, normTime);
            }
        }
        else
        {
            for (int i = 0; i < m_SDModels.Length; i++)
            {
                if (m_SDModels[i] == null)
                {
                    continue;
                }
                m_SDModels[i].speed = 0f;
            }

            if (m_Model != null)
            {
                m_Model.speed = 1;
                m_Model.Play(_strAnimName, 0, normTime);
            }
        }
    }

    /// <summary>
    /// アニメ停止
    /// </summary>
    public void StopAnim()
    {
        // With m_Model unset, this returns before touching any animator.
        if (m_Model == null) { return; }
        for (int i = 0; i < m_SDModels.Length; i++)
        {
            if (m_SDModels[i] == null)
            {
                continue;
            }
            m_SDModels[i].speed = 0f;
        }
        m_Model.speed = 0f;
    }

    public void SetVisible(bool visible, float frame = 0f)
    {
        // Only the set for the current mode is activated, and hiding deactivates both. Afterwards
        // the visible set plays from frame, or every animator is frozen.
        foreach (var sdModel in m_SDModels)
        {
            if (sdModel != null)
            {
                sdModel.gameObject.SetActive(BlnSDMode && visible);
            }
        }
        if (m_Model != null)
        {
            m_Model.gameObject.SetActive(!BlnSDMode && visible);
        }

        if (visible)
        {
            PlayAnim(frame);
        }
        else
        {
            StopAnim();
        }
    }

    /// <summary>
    /// This always reports no failure, and IsConstructed always reports ready.
    /// </summary>
    public bool IsFailed()
    {
        return false;
    }

    public bool IsConstructed()
    {
        return true;
    }

    public void ChangeMode(bool eyeContact, float frame)
    {
        // eyeContact corresponds to non-SD mode, so a switch is needed exactly when eyeContact
        // equals BlnSDMode. For example, SD mode with eyeContact true hides the SD set, switches
        // to the full model and shows it at frame. Otherwise only the play position is reset.
        if (eyeContact == BlnSDMode) // 変更
        {
            SetVisible(false);
            BlnSDMode = !eyeContact;
            SetVisible(true, frame);
        }
        else // かまわない
        {
            // アニメーション更新
            PlayAnim(frame);
        }
    }
}
