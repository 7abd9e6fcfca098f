/*
 * Spawns NumberOfNPC text objects at the world origin when the scene starts. Each one shows a
 * yellow "@" at size 96. SpawnType picks the renderer: 0 builds TextMeshPro components, and any
 * other value builds legacy TextMesh components that draw with TheFont.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {

        public int                  SpawnType;
        public int                  NumberOfNPC = 12;
        public Font                 TheFont;

        void Awake()
        {
            
        }


        // Use this for initialization
        void Start()
        {
            // Every object gets the same position, so all the copies overlap; with the default of
            // 12 the loop creates 12 stacked objects.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0f, 0f, 0f);

                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0f, 0f, 0f);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // TheFont must be assigned in the Inspector whenever SpawnType is not 0,
                    // because both this line and the next read it.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";


                }

            }

        }

    }
}
