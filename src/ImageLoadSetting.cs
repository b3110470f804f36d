/*
 * Runs in edit mode and gives armatures a DynamicAsset that loads their texture from a folder
 * named after the active scene. StartSearch collects every Bone2D.Armature under the scene's
 * Native2DLayerScaler. StartSet must run after it, because StartSet returns early while that array
 * is null or empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class ImageLoadSetting : MonoBehaviour
{
    public bool autoLoad;
    public bool searchArmature;
    public bool startSet;
    public Bone2D.Armature[] armatures;
    // Use this for initialization
    void Start()
    {
        name = "[ImageLoadSetting]";
    }

    public void StartSearch()
    {
        searchArmature = false;
        Native2DLayerScaler layerScaler = FindObjectOfType<Native2DLayerScaler>();
        armatures = null;
        armatures = layerScaler.transform.GetComponentsInChildren<Bone2D.Armature>();
    }

    public void StartSet()
    {
        if (armatures == null)
        {
            return;
        }
        if (armatures.Length == 0)
        {
            return;
        }
        startSet = false;
        string sceneName = SceneManager.GetActiveScene().name;

        foreach (Bone2D.Armature arm in armatures)
        {
            // Only materials[0] is bound to the asset, so armatures with more than one material
            // are logged and skipped.
            if (arm.textureFrames.materials.Length > 1)
            {
                Debug.Log("动画: " + arm.name + " 的material大于2，跳过，请重新导出动画！");
                continue;
            }
            DynamicAsset ast = arm.gameObject.GetComponent<DynamicAsset>();
            if (ast)
            {
                // Any existing DynamicAsset is removed first, so each handled armature ends with
                // exactly one, configured below.
                DestroyImmediate(ast);
            }
            ast = null;
            ast = arm.gameObject.AddComponent<DynamicAsset>();
            ast.replaceMatTexture = true;
            ast.material = arm.textureFrames.materials[0];

            //这里碰到一个bug，有的动画导出来的图片名字会变，并加载不到图片，这里来修复
            string imgName = arm.textureFrames.materials[0].mainTexture.name;
            if (!imgName.Contains(".png"))
            {
                imgName += ".png";
            }
            // Example: in scene Level1 with texture hero, the url becomes
            // Resources/Level1/hero.png.
            ast.url = "Resources/" + sceneName + "/" + imgName;

            ast.autoLoad = autoLoad;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
