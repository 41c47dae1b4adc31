/*
 * Wraps a settings dictionary and reads two entries from it as strings. A missing key or an empty
 * value gives String.Empty, never null.
 */
using TalroRo.Abstractions;
using System;
using System.Collections.Generic;

namespace TalroRo.Models.Settings
{
    public class ZenveTraParamSettings
    {
        public Dictionary<string, string> Settings { get; set; }
        /// <summary>
        /// Settings has no initializer, so it must be assigned before either getter runs;
        /// TryGetValue on a null dictionary throws.
        /// </summary>
        public string ProductsUpdatedAt
        {
            get
            {
                this.Settings.TryGetValue(ParamSettingsAbstraction.ProductsUpdatedAt, out string value);
                if (!String.IsNullOrEmpty(value))
                {
                    return value;
                }
                return String.Empty;
            }

        }

        public string ProcessingModeDefinition
        {
            get
            {
                // This key is written inline rather than taken from ParamSettingsAbstraction.
                this.Settings.TryGetValue("info_doctype_xml", out string value);
                if (!String.IsNullOrEmpty(value))
                {
                    return value;
                }
                return String.Empty;
            }

        }

    }
}
