using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MEC;
using UnityEngine;
using UnityEngine.Networking;

namespace Quamelio
{
   // Characters:
   // '#' = group
   // '@' = key
   // 'K:V' = Value
   // '//' = comment
   // there is no multi-line comment.
   //
   // '#' must start a line (after any indentation),
   // but key and values come immediately after it on the same line.
   //
   // Keys, meanwhile, must appear below a group declaration, but the value can appear after a line break.

   #region USAGE
   // '\r', '\n' indicates a new line (return), "\r\n" sometimes is important, other times not.
   // '\t' indicates a tab, whitespace, or 4 spaces.

   // 00  		#group1
   // 01      @k1:v1
   // 02:   	@k2:v2
   // 03         // Comment 1
   // 04:			
   // 05		   //Comment 2
   // 06		   
   // 07	 
   // 08		@k3:
   //				v3A
   //				v3B\r\nv3C
   //				v3D\n
   //
   // 09   	@k4:v4
   // 10            // Comment 3
   // 11	
   // 12		#group2
   // 13		@k5:v5
   // 14       @k6 : v6
   // 15      
   // 16		//Comment 5
   //
   // 17		@k7:v7
   //
   // 18		@k8 :
   //				v8
   //
   // And return:
   // Group one
   //		k1: v1
   //		k2: v2
   //		k3: 
   //			v3A
   //			v3B\r\nv3C
   //			v3D\n
   //		k4: v4
   //	Group two
   // 		k5: v5
   // 		k6: v6
   // 		k7: v7
   // 		k8: 
   //			v8

   #endregion
   
   public struct QuamelioKeyValue
   {
      /// <summary>
      /// 1-based number of the line holding the '@' key, not of later value lines.
      /// </summary>
      public readonly int lineNumber;
      public readonly string key;
      public readonly string value;

      public QuamelioKeyValue(int lineNumber, string key, string value)
      {
	      this.lineNumber = lineNumber;
         this.key = key;
         this.value = value;
      }
   }

   public class QuamelioKeyValueBlock
   {
	   /// <summary>
	   /// 1-based number of the '#' line that opened this group.
	   /// </summary>
	   public readonly int lineNumber;
	   public readonly string name;
	   public readonly List<QuamelioKeyValue> keyValues;

	   public QuamelioKeyValueBlock(int lineNumber, string name)
	   {
		   this.lineNumber = lineNumber;
		   this.name = name;
		   keyValues = new List<QuamelioKeyValue>();
	   }

	   /// <summary>
	   /// Keys match ordinal and case-insensitive, so "Speed" finds "speed". With duplicates, the
	   /// first entry wins. Returns -1 when no key matches.
	   /// </summary>
	   public int FindKeyIndex(string key)
	   {
		   int count = keyValues.Count;
		   for(int k = 0; k < count; ++k)
		   {
			   if(keyValues[k].key.Equals(key, StringComparison.OrdinalIgnoreCase))
				   return k;
		   }

		   return -1;
	   }

	   /// <summary>
	   /// When the key is missing, value stays null and the result is NotFound.
	   /// </summary>
	   public QuamelioKeyValueResult TryGetValue(string key, out string value, out int keyIndex)
	   {
		   QuamelioKeyValueResult result = QuamelioKeyValueResult.NotFound;
		   value = null;
		   keyIndex = FindKeyIndex(key);
		   if(keyIndex >= 0)
		   {
			   value = keyValues[keyIndex].value;
			   result = QuamelioKeyValueResult.OK;
		   }

		   return result;
	   }

	   public QuamelioKeyValueResult TryGetValue(string key, out bool value, out int keyIndex)
	   {
		   value = false;
		   QuamelioKeyValueResult result = TryGetValue(key, out string tempValue, out keyIndex);
		   if(result == QuamelioKeyValueResult.OK)
		   {
			   // On a failed parse, value is false and the result is InvalidFormat, but keyIndex
			   // still points at the entry.
			   if(!bool.TryParse(tempValue, out value))
				   result = QuamelioKeyValueResult.InvalidFormat;
		   }

		   return result;
	   }
	   
	   public QuamelioKeyValueResult TryGetValue(string key, out int value, out int keyIndex)
	   {
		   value = 0;
		   QuamelioKeyValueResult result = TryGetValue(key, out string tempValue, out keyIndex);
		   if(result == QuamelioKeyValueResult.OK)
		   {
			   // Parsed with the current culture, unlike the float overload.
			   if(!int.TryParse(tempValue, out value))
				   result = QuamelioKeyValueResult.InvalidFormat;
		   }

		   return result;
	   }
	   
	   public QuamelioKeyValueResult TryGetValue(string key, out float value, out int keyIndex)
	   {
		   value = 0f;
		   QuamelioKeyValueResult result = TryGetValue(key, out string tempValue, out keyIndex);
		   if(result == QuamelioKeyValueResult.OK)
		   {
			   // Invariant culture: '.' is the decimal point and ',' is a group separator, so
			   // "1,5" reads as 15, not 1.5.
			   if(!float.TryParse(tempValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
				   result = QuamelioKeyValueResult.InvalidFormat;
		   }

		   return result;
	   }
	   
	   public QuamelioKeyValueResult TryGetValue(string key, out Color value, out int keyIndex)
	   {
		   value = default;
		   QuamelioKeyValueResult result = TryGetValue(key, out string tempValue, out keyIndex);
		   if(result == QuamelioKeyValueResult.OK)
		   {
			   // Accepts the colour names and #RGB, #RRGGBB, #RGBA and #RRGGBBAA forms of
			   // ColorUtility.
			   if(!ColorUtility.TryParseHtmlString(tempValue, out value))
				   result = QuamelioKeyValueResult.InvalidFormat;
		   }

		   return result;
	   }
   }
   
   public class QuamelioKeyValueParser
   {
	   const string BlockStart = "#";
	   const string KeyStart = "@";
	   const string KeyValueSeparator = ":";
	   const string CommentStart = "//";

	   public static List<QuamelioKeyValueBlock> ParseFile(string filePath)
	   {
		   return ParseLines(File.ReadAllLines(filePath));
	   }

	   public static List<QuamelioKeyValueBlock> ParseText(string text)
	   {
		   // All three endings are split so mixed files work. "\r\n" comes first so it counts as
		   // one break, not two.
		   return ParseLines(text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None));
	   }

	   #region Streaming Assets
	   
	   public static void ParseStreamingFile(string streamingPath, StreamingCompleteHandler onComplete)
	   {
		   streamingPath = Path.Combine(Application.streamingAssetsPath, streamingPath);
		   // Ensure file protocol for non-android platforms.
		   if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.WebGLPlayer)
			   streamingPath = $"file://{streamingPath}";

		   // Returns at once. onComplete runs later from the coroutine.
		   Timing.RunCoroutine(Coroutine_LoadStreamingFile(streamingPath, onComplete));
	   }

	   public delegate void StreamingCompleteHandler(List<QuamelioKeyValueBlock> data, string error);

	   private static IEnumerator<float> Coroutine_LoadStreamingFile(string streamingPath, StreamingCompleteHandler onComplete)
	   {
		   using (var request = UnityWebRequest.Get(streamingPath))
		   {
			   yield return Timing.WaitUntilDone(request.SendWebRequest());

			   List<QuamelioKeyValueBlock> data = null;
			   string error = request.error;
			   // On error, data stays null and the error text is still passed on.
			   if(string.IsNullOrEmpty(request.error))
				   data = ParseText(request.downloadHandler.text);

			   onComplete(data, error);
		   }
	   }
	   #endregion
	   
	   public static List<QuamelioKeyValueBlock> ParseLines(IList<string> lines)
	   {
		   List<QuamelioKeyValueBlock> blocks = new List<QuamelioKeyValueBlock>();
		   
		   QuamelioKeyValueBlock currentBlock = null;
		   string currentKey = null;
		   StringBuilder currentValue = new StringBuilder();
		   // Blank lines inside a value are counted here and written only when a later non-blank
		   // value line arrives. Trailing blank lines are therefore dropped.
		   int trailingBlankLineCount = 0;
		   int currentKeyLineNumberStart = -1;

		   void FinalizeKeyValue()
		   {
			   // Only '\r' and '\n' are trimmed, which removes the newline added by AppendLine and
			   // keeps trailing spaces.
			   currentBlock.keyValues.Add(new QuamelioKeyValue(currentKeyLineNumberStart, currentKey, currentValue.ToString().TrimEnd(new char[]{'\r', '\n'})));
			   currentKey = null;
			   currentValue.Clear();
			   trailingBlankLineCount = 0;
			   currentKeyLineNumberStart = -1;
		   }

		   void FinalizeBlock()
		   {
			   if(currentKey != null) // add the last key if we leave the block.
				   FinalizeKeyValue();

			   blocks.Add(currentBlock);
			   currentBlock = null;
		   }
		   
		   int count = lines.Count;
		   for(int k = 0; k < count; ++k)
		   {
			   // line keeps its indentation for continuation values. str is used only to detect
			   // markers.
			   string line = lines[k], str = line.TrimStart(); // comments, groups and keys may be indented
			   int lineNumber = k + 1;
			   // Only a whole line can be a comment. "@k: v // x" keeps "// x" in its value, and a
			   // value line starting with "//" is dropped.
			   if(str.StartsWith(CommentStart)) // if comment, ignore.
				   continue;
			   
			   // A value line that starts with '#' or '@' ends the current key, so such text can't
			   // continue a value.
			   if(str.StartsWith(BlockStart))
			   {
				   // we may finish the previous block and start a new one.
				   if(currentBlock != null)
					   FinalizeBlock();
				   currentBlock = new QuamelioKeyValueBlock(lineNumber, str.Substring(BlockStart.Length).Trim());
			   }
			   else if(str.StartsWith(KeyStart))
			   {
				   // A key before any group is skipped. Its value lines are ignored too, because
				   // currentKey stays null.
				   if(currentBlock == null)
				   {
					   Debug.LogError($"Key defined outside group: line {lineNumber}");
					   continue;
				   }
				   
				   // see if previous key should wrap up.
				   if(currentKey != null)
					   FinalizeKeyValue();
				   currentKeyLineNumberStart = lineNumber;
				   
				   // it's a key, so try extracting it
				   int sep = str.IndexOf(KeyValueSeparator);
				   // sep > 1: a name comes before the colon. sep == 1: "@:" with no name. sep ==
				   // -1: no colon, so the whole rest is the key and the value follows on later
				   // lines.
				   if(sep > KeyStart.Length) // extract value on the same line
				   {
					   // "@k6 : v6" gives key "k6" and value "v6".
					   currentKey = str.Substring(KeyStart.Length, sep - KeyStart.Length).Trim();
					   string val = str.Substring(sep + KeyValueSeparator.Length).Trim();
					   if(val.Length > 0) // else the value starts on the next line
						   currentValue.AppendLine(val);
				   }
				   else if(sep == KeyStart.Length)
				   {
					   // The previous key was already finalized and currentKey is now null, so
					   // lines after "@:" are ignored until the next key.
					   Debug.LogError($"Missing key name: line {lineNumber}");
					   continue;
				   }
				   else // get the value on the next line.
				   {
					   currentKey = str.Substring(KeyStart.Length).Trim();
				   }

				   currentKey = currentKey.Trim();
			   }
			   else if(currentKey != null)
			   {
				   // empty lines are some what ambiguous if the are wanted or not.
				   // strategy:
				   //		store the number of empty lines, 
				   //		when a populated line comes in, flush out the empty lines first
				   if(string.IsNullOrWhiteSpace(str))
					   ++trailingBlankLineCount;
				   else
				   {
					   // Counted blank lines go in before the new line, keeping gaps between value
					   // lines.
					   while(trailingBlankLineCount > 0)
					   {
						   currentValue.AppendLine();
						   --trailingBlankLineCount;
					   }
					   
					   currentValue.AppendLine(line);
				   }
			   }
		   }
		   
		   // The last group ends at end of input, not at a new '#'.
		   if(currentBlock != null)
			   FinalizeBlock();

		   return blocks;
	   }
   }
}
