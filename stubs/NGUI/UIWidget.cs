// Small working replacement for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture): they hold text, color and alpha; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Transform cachedTransform { get { return transform; } }

    [SerializeField] protected Color mColor = Color.white;

    public Color color {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public bool isVisible {
        get { return enabled && gameObject.activeInHierarchy && mColor.a > 0f; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField] protected string mText = "";

    public string text {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
    [SerializeField] protected Texture mTexture;

    public Texture mainTexture {
        get { return mTexture; }
        set { mTexture = value; }
    }
}
