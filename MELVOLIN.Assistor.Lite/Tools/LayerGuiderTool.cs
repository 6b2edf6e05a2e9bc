/*
 * Runs layer-describing scripts through ScriptProvider, using settings taken from a
 * LayerGuiderOptions instance, and reports the outcomes as events. Each Execute method logs a
 * usage entry, builds a payload from the options, runs the script and passes the returned
 * ScriptResult to Handle. Handle routes failures to ExecuteFail and sends successes to description
 * parsing and then to ExecuteSuccess. ExecuteDescription skips Handle and only raises
 * LayerDescriptionReceived. Options is created once in the constructor and read on every call, so
 * changes made to it apply to the next execution.
 */
using System;
using MELVOLIN.Common.Framework.Service;
using MELVOLIN.Common.Photoshop.Script;
using MELVOLIN.Assistor.Lite.Services;
using System.Collections.Generic;
using System.Linq;
using MELVOLIN.Assistor.Lite;
using MELVOLIN.Common.Math;
using System.Reflection;
using MELVOLIN.Common.Framework;
using System.ComponentModel;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// Layer 안내선 도구입니다.
    /// </summary>
    public class LayerGuiderTool
    {
                
        /// <summary>
        /// 스크립트 실행이 실패한 경우 발생합니다.
        /// </summary>
        public event ScriptExecuteHandler ExecuteFail;

        /// <summary>
        /// 스크립트 실행이 성공한 경우 발생합니다.
        /// </summary>
        public event ScriptExecuteHandler ExecuteSuccess;

        /// <summary>
        /// Raised after every description parse attempt, with the parsed Description or with null
        /// when the result was missing, failed or could not be parsed.
        /// </summary>
        public event LayerDescriptionReceivedHandler LayerDescriptionReceived;

        /// <summary>
        /// 안내선 속성을 가져옵니다.
        /// </summary>
        public LayerGuiderOptions Options { get; private set; }

        /// <summary>
        /// <see cref="LayerGuiderTool"/> 클래슨의 새로운 인스턴스를 만듭니다.
        /// </summary>
        public LayerGuiderTool()
        {
            this.Options = new LayerGuiderOptions();
        }
                        
        /// <summary>
        /// Raises ExecuteFail and does nothing when no handler is attached; an override can act on
        /// the failure before or instead of the event.
        /// </summary>
        protected virtual void OnExecuteFail(ScriptResult e)
        {
            if (this.ExecuteFail != null)
            {
                this.ExecuteFail(this, e);
            }
        }

        protected virtual void OnExecuteSuccess(ScriptResult e)
        {
            if (this.ExecuteSuccess != null)
            {
                this.ExecuteSuccess(this, e);
            }
        }

        protected virtual void OnLayerDescriptionReceived(Description e)
        {
            if (this.LayerDescriptionReceived != null)
            {
                this.LayerDescriptionReceived(this, e);
            }
        }

        /// <summary>
        /// Routes results for the Execute methods. A null result is dropped with no log and no
        /// event. A failed result is logged with its exception text and raised as ExecuteFail, and
        /// the description is left alone. A successful result first updates the description, so
        /// LayerDescriptionReceived handlers run before ExecuteSuccess handlers.
        /// </summary>
        private void Handle(ScriptResult result)
        {
            if (result == null) return;
            if (result.Success == false)
            {
                this.AppendLog(LogType.Fail, LogSubType.Processing, AssistorLogType.None, Resources.ExceptionReceived + result.Exception);
                this.OnExecuteFail(result);
                return;
            }
            this.OnUpdateDescription(result);
            this.OnExecuteSuccess(result);
        }

        /// <summary>
        /// 실행에 필요한 데이터를 Payload 형태로 가져옵니다.
        /// </summary>
        /// <returns>실행에 필요한 데이터가 담긴 객체를 리턴합니다.</returns>
        private Dictionary<string, object> GetPayload()
        {
            // Starts from a copy of the explicitly stored option values, so the conversions below
            // never alter Options.Values; keys with no matching property pass through unconverted.
            Dictionary<string, object> result = new Dictionary<string, object>(this.Options.Values);
            PropertyInfo[] properties = this.Options.GetType().GetProperties();
            Dictionary<string, PropertyInfo> propertiesByName = properties.ToDictionary(e => e.Name);
            foreach (KeyValuePair<string, PropertyInfo> item in propertiesByName)
            {
                PropertyInfo propertyInfo = item.Value;
                // Only properties with DefaultValueAttribute declared directly on them become
                // payload entries; every other public property is ignored.
                if (propertyInfo.IsDefined(typeof(DefaultValueAttribute), false) == false) { continue; }
                // A value already stored in Options.Values wins over the property's current value.
                if (result.ContainsKey(item.Key) == false)
                {
                    result[item.Key] = item.Value.GetValue(this.Options, null);
                }
                // A color is replaced by whatever Options.GetColor returns for it. Every other
                // enum is sent as its member name, so SizeDisplayFormat.WidthAndHeight becomes
                // "WidthAndHeight" rather than its display text, and a number that matches no
                // member becomes null.
                if (propertyInfo.PropertyType == typeof(LayerGuiderColor))
                {
                    result[item.Key] = this.Options.GetColor((LayerGuiderColor)result[item.Key]);
                }
                else if (propertyInfo.PropertyType.IsEnum)
                {
                    result[item.Key] = Enum.GetName(propertyInfo.PropertyType, result[item.Key]);
                }
            }
            return result;
        }
                
        /// <summary>
        /// 위치 스크립트를 실행합니다.
        /// </summary>
        public void ExecutePosition()
        {
            // The use is logged before the script runs, so the entry is written even if the script
            // then fails.
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Position);
            this.Handle(ScriptProvider.Execute(ScriptMethodType.Position, this.GetPayload()));
        }

        /// <summary>
        /// 크기 스크립트를 실행합니다.
        /// </summary>
        public void ExecuteSize()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Size);
            this.Handle(ScriptProvider.Execute(ScriptMethodType.Size, this.GetPayload()));
        }

        /// <summary>
        /// 텍스트 스크립트를 실행합니다.
        /// </summary>
        public void ExecuteText()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Text);
            this.Handle(ScriptProvider.Execute(ScriptMethodType.Text, this.GetPayload()));
        }

        /// <summary>
        /// 간격 스크립트를 실행합니다.
        /// </summary>
        public void ExecuteDistance()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Distance);
            this.Handle(ScriptProvider.Execute(ScriptMethodType.Distance, this.GetPayload()));
        }

        /// <summary>
        /// GuideBox 스크립트를 실행합니다.
        /// </summary>
        public void ExecuteGuideBox()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_GuideBox);
            this.Handle(ScriptProvider.Execute(ScriptMethodType.GuideBox, this.GetPayload()));
        }

        /// <summary>
        /// 스닙스 스크립트를 실행합니다.
        /// </summary>
        public void ExecuteSnips()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Snips);
            this.Handle(ScriptProvider.Execute(ScriptMethodType.Snips, this.GetPayload()));
        }

        /// <summary>
        /// 스냅샷 스크립트를 실행합니다.
        /// </summary>
        public void ExecuteCapture()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Snips);
            // Calls the other Execute overload with fixed arguments and no options payload, so
            // Options has no effect on this call.
            this.Handle(ScriptProvider.Execute(ScriptMethodType.Capture, false, string.Empty, UnitType.Pixel));
        }

        /// <summary>
        /// Layer Description에 대한 정보 변경분을 업데이트 합니다.
        /// </summary>
        public void ExecuteDescription()
        {
            this.AppendLog(LogType.Use, LogSubType.Processing, AssistorLogType.LayerDescriptor_Description);
            // Bypasses Handle, so a failure is neither logged nor raised through ExecuteFail and
            // ExecuteSuccess never fires; callers learn the outcome only from
            // LayerDescriptionReceived.
            ScriptResult result = ScriptProvider.Execute(ScriptMethodType.Description, this.GetPayload());
            this.OnUpdateDescription(result);
        }

        /// <summary>
        /// Raises LayerDescriptionReceived exactly once per call from the finally block, and this
        /// includes the early return taken for a null result.
        /// </summary>
        protected void OnUpdateDescription(ScriptResult result)
        {
            Description description = null;
            try
            {
                if (result == null) return;
                // Failures and unparsable results are thrown only to reach the empty catch, which
                // leaves description null; the exception text is not reported anywhere.
                if (result.Success == false)
                    throw new Exception(result.Exception);
                description = Description.Parse(result.Result);
                if (description == null)
                    throw new Exception(result.Result);
            }
            catch
            {
            }
            finally
            {
                this.OnLayerDescriptionReceived(description);
            }
        }

    }
}
