/*
 * On start, detects screens narrower than a 1080-wide layout needs at the current height. For
 * those screens it rescales the attached UIRoot's manual height and confines the UIPanel to the
 * design area. CheckChangeAspect is the static test, and StartChange repeats it before applying
 * the change.
 */
using UnityEngine;

public class DeviceScreenChange : MonoBehaviour {

    void Start ()
    {
        StartChange();
    }

    /**
     * @brief 解像度が極端に異なる端末かどうかをチェック
     * @return true 極端な端末
     */
    public static bool CheckChangeAspect()
    {
        float width = 1080f; // 判定幅

        int currentScreenHeight = Screen.height;
        int currentScreenWidth = Screen.width;

        //Height比から現状の切り取られる幅数値を算出
        float ratio = currentScreenHeight / ContentData.DEFAULT_SCREEN_HEIGHT;

        //現状の画面の幅が、切り取られたWidthサイズより小さければ極端な縦横比
        if( currentScreenWidth < width * ratio )
        {
            return true;
        }

        return false;
    }

    /**
     * @brief 解像度異常の端末であることをチェック
     */
    private void StartChange()
    {
        float width = 1080f; // 判定幅

        int currentScreenHeight = Screen.height;
        int currentScreenWidth = Screen.width;

        //Height比から現状の切り取られる幅数値を算出
        float ratio = currentScreenHeight / ContentData.DEFAULT_SCREEN_HEIGHT;

        if(CheckChangeAspect()){
            //横幅を1080画面として調整するよう、現状の解像度比率比を算出
            ratio = currentScreenWidth / width;
            // Dividing the height by width/1080 gives the layout height that keeps 1080 units
            // across, and the 0.5 makes the int cast round to nearest. Example: 720x1280 gives
            // ratio 0.6667, and 1280/0.6667+0.5 = 1920.5, stored as 1920.
            float changeRealGameHeight = currentScreenHeight / ratio + 0.5f;

            UIRoot rootObj = gameObject.GetComponent<UIRoot>();
            UIPanel panelObj = gameObject.GetComponent<UIPanel>();
            if(rootObj != null){
                //Rootに対して、比率応じに調整した高さを実値として反映
                rootObj.manualHeight = (int)changeRealGameHeight;
            }

            if(panelObj != null){
                panelObj.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
                panelObj.clipSoftness = Vector2.zero;
                panelObj.baseClipRegion = new Vector4(0f, 0f, width, ContentData.DEFAULT_SCREEN_HEIGHT);
            }
        }
    }


}
