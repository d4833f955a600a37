/*
 * On Awake, makes sure a GameObject named GameManager exists, creating one with a GameManager
 * component if none is found.
 */
using UnityEngine;

namespace SimpleFramework
{
    public class GlobalGenerator : MonoBehaviour
    {
        public GlobalGenerator()
        {

        }

        /// <summary>
        /// 初始化全局
        /// </summary>
        void Awake()
        {
            InitGameMangager();
        }

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        public void InitGameMangager()
        {
            string name = "GameManager";
            GameObject go = GameObject.Find(name);
            // An existing object with that name is left as is, and no component is added to it.
            if (go == null)
            {
                go = new GameObject(name);
                go.name = name;
                go.AddComponent<GameManager>();
            }
        }
    }
}
