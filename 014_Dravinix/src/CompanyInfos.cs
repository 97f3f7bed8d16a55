/*
 * Keeps legal text and the permission, agreement and policy page addresses in a Unity asset,
 * exposing each address through a property that asks LanguageManager on every read. Simplified
 * Chinese gets the _CH field and every other language falls back to the _EN field, so the result
 * can change between reads if the language changes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CompanyInfos.asset", menuName = "CompanyInfos", order = 2100)]
public class CompanyInfos : ScriptableObject
{
    /// <summary>
    /// TextArea gives the inspector a box 10 to 20 lines high, because the text spans several
    /// lines.
    /// </summary>
    [TextArea(10, 20)]
    public string CopyrightInfo = "抵制不良游戏，拒绝盗版游戏。注意自我保护，谨防受骗上当。适度游戏益脑，沉迷游戏伤身。合理安排时间，享受健康生活。\n湘网文 [2016]2687-045号    文网游备字 [2016]Ｍ-SLG 4608号    新广出审 [2017]1795号    APP备案号：湘ICP备16000726号-5A\n出版物号：ISBN 978-7-7979-5306-1    著作权人：示例软件公司    出版单位：示例出版公司";
    [SerializeField]
    private string PermissionInfo_CH = "http://cn.gamestudio.example/Public/Home/images/permission.html";
    [SerializeField]
    private string PermissionInfo_EN = "http://www.gamestudio.example/V3/permission.html";

    public string PermissionInfoUrl { get { return LanguageManager.IsChineseSimplified() ? PermissionInfo_CH : PermissionInfo_EN; } }

    [SerializeField]
    private string AgreementInfo_CH = "http://cn.gamestudio.example/Public/Home/images/agreement.html";
    [SerializeField]
    private string AgreementInfo_EN = "http://www.gamestudio.example/V3/service.html";

    public string AgreementInfoUrl { get { return LanguageManager.IsChineseSimplified() ? AgreementInfo_CH : AgreementInfo_EN; } }

    [SerializeField]
    private string PolicyInfo_CH = "http://cn.gamestudio.example/Public/Home/images/policy.html";
    [SerializeField]
    private string PolicyInfo_EN = "http://www.gamestudio.example/V3/policy.html";

    public string PolicyInfoUrl { get { return LanguageManager.IsChineseSimplified() ? PolicyInfo_CH : PolicyInfo_EN; } }
}
