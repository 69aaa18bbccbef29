using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;

namespace LocalizationTool {

// handles all of the project's parameters stored in the loc-file
class Parameters {

	const string XMLRootName = "LocalizationProject";
	const string ProjectfileVersion = "1";
	/// <summary>
	/// Each entry is {name, default}; the order here is the order elements are written by makeFile.
	/// </summary>
	static List<List<string>> template;

	// parameter, initial value
	// this list defines what is available and in which order params are written
	static Parameters() {
		template = new List<List<string>>();
		template.Add(new List<string>() {"LOCPROJECT_VERSION", ProjectfileVersion}); 
		template.Add(new List<string>() {"locked", "0"});
		template.Add(new List<string>() {"LanguageSlot", "1"});
		template.Add(new List<string>() {"TranslationWorksheet", "forTranslation.xls"});
		template.Add(new List<string>() {"SubVersion", "2"});
		template.Add(new List<string>() {"Prepopulate", "English"});
		template.Add(new List<string>() {"Reference", "English"});
		template.Add(new List<string>() {"Separator", ","});
		template.Add(new List<string>() {"Chinesefont", "1"});
		template.Add(new List<string>() {"DoubleHeightFont", "0"});
		template.Add(new List<string>() {"LargeSimulation", "0"});
		template.Add(new List<string>() {"SimulationAtStartup", "1"});
		template.Add(new List<string>() {"StartInWorkLanguage", "0"});
		template.Add(new List<string>() {"Version", "EG3500XTP2"});
		template.Add(new List<string>() {"PackageHandoff", "-----"});
		template.Add(new List<string>() {"Languagename", "Esperanto"});
	}

	Dictionary<string, string> allParameters;
	
	string XmlFilename;

	public int NumberOfLanguages;

	// creates a initialized project file with the values given in 'prepopulate'
	public static void makeFile(string filename, Dictionary<string, string> prepopulate) {
		StreamWriter Xmlfile = new StreamWriter(filename);
		Xmlfile.WriteLine("<" + XMLRootName + ">");
		// populate parameters
		foreach (List<string> pl in template) {
			string key = pl[0];
			string value = pl[1];
			string newvalue = null;
			// Keys in prepopulate that are not in the template are ignored, so only template
			// parameters ever reach the file.
			if (prepopulate.TryGetValue(key, out newvalue)) {
				value = newvalue;
			}
			// Values are XML-escaped, so a value with '<' or '&' reads back unchanged.
			Xmlfile.WriteLine("  <" + key + ">" + System.Security.SecurityElement.Escape(value) + "</" + key + ">");
		}
		Xmlfile.WriteLine("</" + XMLRootName + ">");
		Xmlfile.Flush();
		Xmlfile.Close();
	}
	
	public Parameters(string _XmlFilename) {
		XmlFilename = _XmlFilename;
		getDictionary();
	}

	// writes a single parameter to project file
	public void write(string element, string value) {
		string current = "";
		// Unknown names are dropped silently; only elements loaded from the file can be changed.
		bool isknown = allParameters.TryGetValue(element, out current);	
		if (isknown) {
			allParameters[element] = value;
			// Every write reloads and saves the whole file, and the cached dictionary is changed
			// first, so a failed save leaves them different.
			modifyXMLInnerText(XmlFilename, element, value);
		}
	}
	// reads a single parameter from project file
	public string read(string element) {
		string current = "";
		// Returns null for an element that is not in the file.
		allParameters.TryGetValue(element, out current);
		return current;
	}

	// puts all the xml elements of the project file into a dictionary of strings
	private void getDictionary() {
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
        doc.Load(XmlFilename);
		XmlNode rootNode = doc.DocumentElement;
		// All descendants are taken by bare name; Add throws on a duplicate name, so nested or
		// repeated elements stop loading.
		XmlNodeList nodelist = rootNode.SelectNodes("descendant::*");
		allParameters = new Dictionary<string,string>();
		foreach (XmlNode node in nodelist) {
			allParameters.Add(node.Name, node.InnerText);
		}
	}

	private string readXMLInnerText(string filename, string element) {
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
        doc.Load(filename);
		XmlNode rootNode = doc.DocumentElement;
		// The element name is placed straight into XPath; a missing element gives null, and
		// InnerText then throws.
		XmlNode node = rootNode.SelectSingleNode("descendant::" + element);
		return node.InnerText;
	}

	private void modifyXMLInnerText(string filename, string element, string value) {
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
        doc.Load(filename);
		XmlNode rootNode = doc.DocumentElement;
		XmlNode node = rootNode.SelectSingleNode("descendant::" + element);
		node.InnerText = value;
        doc.Save(filename);
	}
	
	// check if a in file actually is a project file
	public static bool isProjectfile(string filename) {
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
        try {
			doc.Load(filename);
        } catch {
			return false;
        }
		XmlNode rootNode = doc.DocumentElement;
		// Only the root name is checked; the version and the parameter elements are not.
		if (rootNode.Name != XMLRootName) {
			return false;
		}
		return true;
	}

	// replaces a placeholder in path
	private static string replacePlaceholder(string path, string placeholder, string replacement) {
		string newpath = path;
		// Replace swaps every occurrence, not just the leading one, once the path starts with the
		// placeholder.
		if (path.StartsWith(placeholder)) {
			newpath = newpath.Replace(placeholder, replacement);
		}
		return newpath;
	}
}
}
