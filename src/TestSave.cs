/*
 * Round-trips a default TestClass through IOHelper: writes it to Save/GameData.sav under the
 * persistent data path, reads it back and logs its fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TestSave : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
        string folderPath = Application.persistentDataPath + "/" + "Save";
        // The Save folder is created before the file is written into it.
        IOHelper.CreateDirectory(folderPath);
        string filePath = folderPath + "/" + "GameData.sav";

        TestClass saved = new TestClass();
        IOHelper.SetData(filePath, saved);

        TestClass loaded = (TestClass)IOHelper.GetData(filePath, typeof(TestClass));
        Debug.Log(loaded.Name);
        Debug.Log(loaded.Age);
        // Logs the List object itself, not its elements.
        Debug.Log(loaded.Ints);

	}
	
	
    public class TestClass
    {
        public string Name;
        public float Age;
        public int Sex;
        public List<int> Ints;

        public TestClass()
        {
            Name = "张三";
            Age = 23;
            Sex = 1;
            List<int> temp = new List<int>();
            temp.Add(1);
            temp.Add(2);
            temp.Add(3);
            Ints = temp;
        }
    }
}
