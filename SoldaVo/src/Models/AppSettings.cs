/*
 * Keeps the static fields of Parameters in step with a JSON config file and with the editable
 * DynamicParameters list. Construction first copies the file values into those fields and then
 * builds the list from them, so the list shows the loaded values. ParametersChangesSave writes
 * list edits back into the fields before it serializes the object. Load and save return an empty
 * string on success and the exception message on failure.
 */
using JSignalRCommon.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SoldaVo.Models
{
  public class AppSettingsTmp
  {
    public List<Parameter> DynamicParameters;
  }

  public class AppSettings
  {
    public static string ConfigFile = "/data/data/" + "com.fentevo.soldavo" + "/app_cfg";

    public List<Parameter> DynamicParameters;

    public AppSettings()
    {
      // The load result is discarded, so a missing or unreadable file leaves the field defaults in
      // place.
      _ = LoadParametersFromFile();
      LoadParameters();
    }

    public string SaveParametersInFile()
    {
      string result = string.Empty;

      try
      {
        string message = JSonHelpers.MessageSerialize(this);
        File.WriteAllText(ConfigFile, message);
      }
      catch (Exception e)
      {
        result = e.Message;
      }

      return result;
    }

    private void SetParameter(List<Parameter> parameters)
    {
      // Matching is by field name only, so a list entry with no matching field is skipped, and a
      // repeated name lets the last entry win. The fields are static, so SetValue ignores its
      // first argument.
      foreach (FieldInfo item in typeof(Parameters).GetFields())
      {
        foreach (var _item in parameters)
        {
          if (_item.Name == item.Name)
          {
            item.SetValue(_item.Value, _item.Value);
          }
        }
      }
    }

    public string LoadParametersFromFile()
    {
      string result = string.Empty;
      try
      {
        if (File.Exists(ConfigFile))
        {
          AppSettingsTmp message = JSonHelpers.MessageDeSerialize<AppSettingsTmp>(File.ReadAllText(ConfigFile));
          SetParameter(message.DynamicParameters);
        }
      }
      catch (Exception e)
      {
        result = e.Message;
      }

      return result;
    }

    public string ParametersChangesSave()
    {
      SetParameter(DynamicParameters);
      return SaveParametersInFile();
    }

    private void LoadParameters()
    {
      DynamicParameters = new List<Parameter>();

      foreach (FieldInfo item in typeof(Parameters).GetFields())
      {
        // Field names double as resource keys, so each description comes from the culture that
        // LanguageResources holds at construction time.
        var parameter = new Parameter { Name = item.Name, Description = Languages.LanguageResources.ResourceManager.GetString(item.Name, Languages.LanguageResources.Culture), Value = item.GetValue(item.FieldType) };
        DynamicParameters.Add(parameter);
      }
    }
  }

  public class Parameter
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public object Value { get; set; }
  }
}
