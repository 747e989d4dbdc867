/*
 * Reads the XML file RPG_RT.emt and turns each MapInfo element that sits exactly three levels
 * below the root into an Area. It then groups the areas of type 2 under their parent map ID. Each
 * parent that gets at least one area receives a text file under Text/areas, with one line per
 * area: name, left, top, right and bottom joined by semicolons. Parsing finishes before grouping
 * starts, and every file is written at the end, so an unparsable number stops the run before any
 * file is written.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Parser
{
    class Program
    {
        static void Main(string[] args)
        {
            // Holds every MapInfo that has attributes, whether or not it is an area; filtering by
            // type happens later.
            ArrayList areas = new ArrayList();
            // Indexed directly by parent map ID; grown when an area's parent ID does not fit.
            Map[] maps = new Map[999];
            
            XmlDocument xmlDoc = new XmlDocument(); // Create an XML document object
            StreamReader sr = new StreamReader("RPG_RT.emt");
            xmlDoc.Load(sr);
            sr.Close();

            // Only the path root, child, grandchild, MapInfo is scanned; MapInfo elements at any
            // other depth are ignored.
            foreach (XmlNode rtOuter in xmlDoc.DocumentElement)
            {
                foreach (XmlNode rtInner in rtOuter.ChildNodes)
                {
                    foreach (XmlNode rtInner2 in rtInner.ChildNodes)
                    {
                        if (rtInner2.Name == "MapInfo")
                        {
                            if (rtInner2.Attributes.Count > 0)
                            {
                                // The ID is taken from the first attribute, whatever its name;
                                // MapInfo elements without attributes are skipped entirely.
                                int id = Int32.Parse(rtInner2.Attributes[0].Value);
                                Area area = new Area(id);

                                foreach (XmlNode rtInfo in rtInner2.ChildNodes)
                                {
                                    if (rtInfo.Name == "type")
                                    {
                                        int type = Int32.Parse(rtInfo.InnerText);
                                        // Only type 2 marks an area; any other value leaves isArea
                                        // false, so the entry is kept but never written out.
                                        if (type == 2)
                                            area.isArea = true;
                                    }
                                    if (rtInfo.Name == "name")
                                    {
                                        area.name = rtInfo.InnerText;
                                    }
                                    // Without a parent_map child, mapParentID stays 0, so the area
                                    // would be filed under map0.
                                    if (rtInfo.Name == "parent_map")
                                    {
                                        int mapParentID = Int32.Parse(rtInfo.InnerText);
                                        area.mapParentID  = mapParentID;
                                    }
                                    if (rtInfo.Name == "area_rect")
                                    {
                                        // If several Rect children appear, later coordinates
                                        // overwrite earlier ones; any side that is missing stays
                                        // 0.
                                        foreach (XmlNode rect in rtInfo.ChildNodes)
                                        {
                                            if (rect.Name == "Rect")
                                            {
                                                foreach (XmlNode point in rect.ChildNodes)
                                                {
                                                    if (point.Name == "l")
                                                    {
                                                        int startX = Int32.Parse(point.InnerText);
                                                        area.startX = startX;
                                                    }
                                                    if (point.Name == "t")
                                                    {
                                                        int startY = Int32.Parse(point.InnerText);
                                                        area.startY = startY;
                                                    }
                                                    if (point.Name == "r")
                                                    {
                                                        int endX = Int32.Parse(point.InnerText);
                                                        area.endX = endX;
                                                    }
                                                    if (point.Name == "b")
                                                    {
                                                        int endY = Int32.Parse(point.InnerText);
                                                        area.endY = endY;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                areas.Add(area);
                            }
                        }
                    }
                }
            }

            foreach (Area ar in areas)
            {
                if (ar.isArea)
                {
                    int mapParentID = ar.mapParentID;
                    // Example: a parent ID of 1200 grows the array to 1201 slots, and existing
                    // maps keep their indexes.
                    if (mapParentID >= maps.Length)
                        Array.Resize(ref maps, mapParentID + 1);
                    if (maps[mapParentID] == null)
                        maps[mapParentID] = new Map(mapParentID);
                    Map map = maps[mapParentID];
                    // An area named Cave with left 10, top 5, right 20 and bottom 15 appends
                    // "Cave;10;5;20;15\n"; within a file, lines keep document order.
                    map.data += ar.name + ";" + ar.startX + ";" + ar.startY + ";" + ar.endX + ";" + ar.endY + "\n";
                }
            }

            // Files come out in ascending parent ID order because the array index is the ID;
            // Text/areas must already exist, and existing files are overwritten.
            foreach (Map f in maps)
            {
                if (f != null)
                {
                    File.WriteAllText("Text/areas/map" + f.id + ".txt", f.data, System.Text.Encoding.UTF8);
                }
            }
        }
    }

    /// <summary>
    /// Holds one MapInfo entry; each rectangle side defaults to 0 when its element is absent.
    /// </summary>
    class Area
    {
        public Area(int i)
        {
            id = i;
        }

        public int id;
        public string name;
        public int mapParentID;

        public int startX;
        public int startY;
        public int endX;
        public int endY;
        public bool isArea = false;
    }

    class Map
    {
        public Map(int i)
        {
            id = i;
        }

        public int id;
        /// <summary>
        /// Accumulates one newline-terminated line for each area whose parent is this map.
        /// </summary>
        public string data = "";
    }
}
