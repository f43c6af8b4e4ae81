/*
 * Helpers shared by the loggers. They map a message template's brace placeholders to arguments,
 * check property values against a size limit, and fill a template with JSON-encoded arguments.
 */
using System.Linq;
using Connect.Utilities.ExtensionMethods;
using Newtonsoft.Json;

namespace Connect.LoggingImpl
{
	using Logging;
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	internal static class PropertySerializer 
	{
		/// <summary>
		/// The match is lazy, so "{a} and {b}" yields a and b rather than one long span.
		/// </summary>
		private static readonly Regex fieldParser = new Regex("{(.+?)}"); 
        
	    public static Dictionary<string, object> AssignArgs(string template, object[] args)
	    {
	        var fieldNames = 
                from Match x in fieldParser.Matches(template)
                where x.Groups.Count >= 2
                select x.Groups[1].Value;

            var fieldList = fieldNames.ToList();
            
            // Extra arguments get made-up names, so a third argument 5 for a two-field template is
            // keyed "Param #2 (Int32)". A field name used twice for two arguments makes
            // ToDictionary throw.
            while (fieldList.Count < args.Length)
            {
                var i = fieldList.Count;
                fieldList.Add($"Param #{i} ({args[i]?.GetType().Name})");
            }

		    return Enumerable.Range(0, args.Length).ToDictionary(i => fieldList[i], i => args[i]);
		}
		
	    public static Dictionary<string, object> SerializeProperties(Dictionary<string, object> properties)
	    {
            var validatedProperties = new Dictionary<string, object>();

            properties.ForEach((k,v) => 
            {
                try {
                    if (JsonConvert.SerializeObject(v).Length > 50000)
                    {
                        throw new OverflowException("Event payload exceeded maximum length");
                    }
                    validatedProperties[k] = v;
                } catch (Exception ex) {
                    validatedProperties[k] = ex.Message;             
                }
            });
            return validatedProperties;
	    }
	    public static string ExpandTemplate(string template, object[] args)
        {
            var i = 0;
            // Arguments fill placeholders left to right as JSON, so "Hi {n}" with "bob" gives Hi
            // "bob"; placeholders beyond the arguments stay as written.
            return fieldParser.Replace(template, x => i < args.Length ? JsonConvert.SerializeObject(args[i++]) : x.Value);
	    }
	}
}
