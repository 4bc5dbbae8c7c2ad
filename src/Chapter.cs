/*
 * Plain data for one chapter: names, description, province ids and task descriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Chapter
{
	public string chapterName;
	public string chapterSubtitle;
	public string chapterDescription;
	public List<int> provinces;
	public List<string> tasksDescr;
}
