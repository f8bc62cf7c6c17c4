/*
 * Template data holders with no JSON attributes: TemplateResponse wraps a list of TemplateModel
 * entries with a response code and message, and TemplateTypeModel, the item type of
 * IProvider.GetTemplates, keeps size and color as strings.
 */
using System;
using System.Collections.Generic;

namespace BravaVan.Core.Models
{
    public  class TemplateModel
    {
        public string TemplateName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public DateTime LastUpdateTime { get; set; }

    }

    public class TemplateResponse
    {
        public List<TemplateModel> TemplateList { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
    }

    public class TemplateTypeModel
    {
        public string TypeName { get; set; }
        public string TemplateSize { get; set; }
        public string TemplateColor { get; set; }
    }
}
