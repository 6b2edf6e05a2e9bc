using MELVOLIN.Common.Photoshop.Script;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 스크립트 실행 결과를 처리합니다.
    /// </summary>
    public delegate void ScriptExecuteHandler(object sender, ScriptResult e);
}
