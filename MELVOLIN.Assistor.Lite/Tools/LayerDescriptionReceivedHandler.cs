using MELVOLIN.Common.Photoshop.Script;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// Layer Description 수신을 처리합니다.
    /// </summary>
    public delegate void LayerDescriptionReceivedHandler(object sender, Description e);
}
