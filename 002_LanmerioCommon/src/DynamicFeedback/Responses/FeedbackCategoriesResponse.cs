/*
 * Describes the feedback catalogue JSON: a welcome text and a list of categories, each with
 * topics, each topic with the form fields to show. FromJson deserializes the whole tree with one
 * shared settings object. Its converters and date options therefore apply at every nested level.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

#nullable disable

namespace Lanmerio.Common.DynamicFeedback.Responses
{
    public class FeedbackCategoriesResponse
    {
        [JsonProperty("service_welcome_text")]
        public string ServiceWelcomeText { get; set; }

        [JsonProperty("categories")]
        public List<FeedbackCategoryDto> Categories { get; set; }
        
        /// <summary>
        /// Uses CategoriesConverter.Settings, so the string converters below also run for every
        /// string property of the nested DTOs.
        /// </summary>
        public static FeedbackCategoriesResponse FromJson(string json) 
            => JsonConvert.DeserializeObject<FeedbackCategoriesResponse>(json, CategoriesConverter.Settings);
    }

    public class FeedbackCategoryDto
    {
        // Id категории
        [JsonProperty("id")]
        public long Id { get; set; }

        // Текст категории
        [JsonProperty("case_category_name")]
        public string CaseCategoryName { get; set; }
        
        [JsonProperty("category_feedback_form")]
        public long CategoryFeedbackForm { get; set; }

        [JsonProperty("topics")]
        public List<FeedbackTopicDto> Topics { get; set; }
    }
    /// <summary>
    /// Each topic carries its own field list. ServiceCrmId is read as a Guid, so text that is not a
    /// valid Guid makes deserialization fail.
    /// </summary>
    public class FeedbackTopicDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("category_id")]
        public long CategoryId { get; set; }

        [JsonProperty("service_crm_id")]
        public Guid ServiceCrmId { get; set; }

        [JsonProperty("service_quality_hint")]
        public string ServiceQualityHint { get; set; }

        [JsonProperty("case_topic_name")]
        public string CaseTopicName { get; set; }

        [JsonProperty("topic_feedback_form")]
        public long TopicFeedbackForm { get; set; }
        
        [JsonProperty("fields")]
        public List<FeedbackFieldDto> Fields { get; set; }
    }
    /// <summary>
    /// One form field. FieldItemViewModel takes NameFos as its hint, Binding as the required flag
    /// shown by an asterisk, and Mask for phone or email handling.
    /// </summary>
    public class FeedbackFieldDto
    {
        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("type")]
        public long Type { get; set; }

        [JsonProperty("binding")]
        public bool Binding { get; set; }

        [JsonProperty("display")]
        public bool Display { get; set; }

        [JsonProperty("name_fos")]
        public string NameFos { get; set; }

        [JsonProperty("position")]
        public long Position { get; set; }

        [JsonProperty("english_name")]
        public string EnglishName { get; set; }

        /// <summary>
        /// StringEnumConverter reads the mask by its enum name. A missing or null value leaves Mask
        /// null, which the view model treats as no mask.
        /// </summary>
        [JsonProperty("mask")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Mask? Mask { get; set; }
    }

    internal static class CategoriesConverter
    {
        /// <summary>
        /// With MetadataPropertyHandling.Ignore, keys such as $type are not read as metadata.
        /// DateParseHandling.None keeps date-like text as strings, and the IsoDateTimeConverter
        /// treats a date without an offset as UTC when a DateTime property is read.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                NameFosConverter.Singleton,
                ServiceQualityHintConverter.Singleton,
                new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
            },
        };
    }

    /// <summary>
    /// CanConvert returns true only for string, so once registered in Settings it is offered every
    /// string value in the document.
    /// </summary>
    internal class NameFosConverter : JsonConverter
    {
        public static readonly NameFosConverter Singleton = new NameFosConverter();

        public override bool CanConvert(Type t)
        {
            return t == typeof(string);
        }

        /// <summary>
        /// A JSON null gives null, and any other token is returned as text. For example, the number
        /// 5 becomes "5" and true becomes "True".
        /// </summary>
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            
            return reader.Value?.ToString();
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
        }
    }

    internal class ServiceQualityHintConverter : JsonConverter
    {
        public static readonly ServiceQualityHintConverter Singleton = new ServiceQualityHintConverter();

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        /// <summary>
        /// Uses the same rule as NameFosConverter: null stays null, and any other scalar value
        /// becomes its string form.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            
            return reader.Value?.ToString();
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
        }
    }
}
