/*
 * Plain data shapes for a label's status as read from JSON: LabelModel holds one label's code,
 * network, battery, template and display details plus its assigned articles, positions and the
 * GatewayModel it connects through. Newtonsoft.Json maps each attributed property to its camelCase
 * key, and nothing here holds logic.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using static BravaVan.Core.Providers.SolusSaaS;

namespace BravaVan.Core.Models
{
    public class LabelModel
    {
        [JsonProperty("labelCode")] public string LabelCode  { get; set; }

        /// <summary>
        /// Non-nullable bool: a missing key leaves false, while an explicit JSON null makes
        /// Newtonsoft.Json fail the deserialization.
        /// </summary>
        [JsonProperty("networkStatus")] public bool NetworkStatus { get; set; }

        [JsonProperty("articleList")] public List<ArticleModel> ArticleList { get; set; }
        [JsonProperty("updateStatus")] public string UpdateStatus { get; set; }

        [JsonProperty("battery")] public string Battery { get; set; }

        [JsonProperty("signal")] public string Signal { get; set; }

        [JsonProperty("type")] public string Type { get; set; }

        [JsonProperty("firmwareVersion")] public string FirmwareVersion { get; set; }

        /// <summary>
        /// Template names and types arrive as lists, so one label can report several, and either
        /// list is null when its key is absent.
        /// </summary>
        [JsonProperty("templateName")] public List<string> TemplateName { get; set; }
        [JsonProperty("templateType")] public List<string> TemplateType { get; set; }

        /// <summary>
        /// Dates and the temperature are nullable, so a JSON null or a missing key becomes null
        /// instead of an error.
        /// </summary>
        [JsonProperty("lastResponseTime")] public DateTime? LastResponseTime { get; set; }

        [JsonProperty("lastConnectionTime")] public DateTime? LastConnectionTime { get; set; }

        [JsonProperty("arrow")] public string Arrow { get; set; }

        [JsonProperty("addInfo2")] public string AddInfo2 { get; set; }

        [JsonProperty("addInfo3")] public string AddInfo3 { get; set; }

        [JsonProperty("addInfo4")] public string AddInfo4 { get; set; }

        [JsonProperty("addInfo5")] public string AddInfo5 { get; set; }

        [JsonProperty("temperature")] public int? Temperature { get; set; }

        [JsonProperty("requestDate")] public DateTime? RequestDate { get; set; }

        [JsonProperty("completedDate")] public DateTime? CompletedDate { get; set; }
        [JsonProperty("batteryLevel")] public string BatteryLevel { get; set; }
        [JsonProperty("templateManual")] public bool TemplateManual { get; set; }
        /// <summary>
        /// Name and the display fields below carry no attribute, so Newtonsoft.Json binds them by
        /// property name, matched case-insensitively on read, and writes them back in PascalCase.
        /// </summary>
        public string Name { get; set; }
        [JsonProperty("gateway")] public GatewayModel Gateway { get; set; }
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }
        public int TotalPage { get; set; }
        public string ColorType { get; set; }
        public int Resolution { get; set; }
        public string Nfc { get; set; }
        public List<string> TemplateColor { get; set; }
        public string Led { get; set; }
        public string RealTime { get; set; }
        [JsonProperty("position")]
        public List<PositionModel> Position { get; set; }
    }
    public class GatewayModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("code")] public string Code { get; set; }

        [JsonProperty("macAddress")] public string MacAddress { get; set; }

        [JsonProperty("ipAddress")] public string IpAddress { get; set; }

        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("version")] public string Version { get; set; }

        [JsonProperty("status")] public string Status { get; set; }

        /// <summary>
        /// Unlike the label's dates this one is not nullable: a null value fails deserialization
        /// and a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("lastConnectionDate")] public DateTime LastConnectionDate { get; set; }

        [JsonProperty("port")] public int Port { get; set; }
    }
}
