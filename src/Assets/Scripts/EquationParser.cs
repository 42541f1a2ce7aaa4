/*
 * Evaluates arithmetic strings that may contain Max, Min and Random calls. Each call is replaced
 * by its computed number, and the remaining expression goes to the XPath evaluator. Any failure
 * anywhere yields 0.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using UnityEngine;

public class EquationParser {
	public static float parseMathString(string mathString){ 
		try{
			mathString = ReplaceLogic(mathString, "Max");
			mathString = ReplaceLogic(mathString, "Random");
			mathString = ReplaceLogic(mathString, "Min");

			// Spacing around +, - and *, plus the div and mod keywords, lets XPath read the
			// expression; "Max(2,3)*4" becomes "3*4", then number(3 * 4), which evaluates to 12.
			var realCalculationString = string.Format("number({0})", 
			                                          new Regex("([\\+\\-\\*])").Replace(mathString, " ${1} ").
			                                          Replace("/", " div ").Replace("%", " mod "));

			double result = (double)new XPathDocument(new StringReader("<r/>")).CreateNavigator().
				Evaluate (realCalculationString);
			
			return (float)result;
		} catch {
			return 0;
		}
	}

	//2 elements only, 1st devided with , then )
	static string ReplaceLogic(string source, string operation){

		string toFind = operation + "(";
		string copy = string.Copy (source);
		while(copy.IndexOf(toFind) != -1){
			int startFind = copy.IndexOf(toFind) + toFind.Length;

			int endFind = copy.IndexOf(')', startFind) - 1;
			int count = endFind - startFind + 1;

			int totalOpenBrackets = 0;
			string toConvert = copy.Substring(startFind, count);
			// Extends the range to the matching ')' by counting '(' inside it; for
			// "Max(Min(1,2),3)" the first range "Min(1,2" holds one '(' so it grows to
			// "Min(1,2),3", which the nested calls below reduce to "1,3".
			while(toConvert.Split(new char[]{'('}).Length - 1 > totalOpenBrackets){
				totalOpenBrackets++;
				endFind = copy.IndexOf(')', endFind + 2) - 1;
				count = endFind - startFind + 1;
				toConvert = copy.Substring(startFind, count);
			}

			toConvert = ReplaceLogic(toConvert, "Random");
			toConvert = ReplaceLogic(toConvert, "Max");
			toConvert = ReplaceLogic(toConvert, "Min");

			string[] strValues = toConvert.Split(new char [] { ',' } );
			float result = 0;
			if(operation == "Max") {
				result = Mathf.Max(parseMathString(strValues[0]), parseMathString(strValues[1]));
			}
			else if(operation == "Min") {
				result = Mathf.Min(parseMathString(strValues[0]), parseMathString(strValues[1]));
			}
			else if(operation == "Random") {
				result = UnityEngine.Random.Range(parseMathString(strValues[0]), parseMathString(strValues[1]));
			}

			// Invariant culture writes a '.' decimal point, which XPath needs.
			copy = copy.Substring (0, startFind - toFind.Length) + result.ToString (System.Globalization.CultureInfo.InvariantCulture) + copy.Substring (endFind + 2, copy.Length - endFind - 2);
		}
		return copy;
	}
}
