// Stand-in for NGUI: UISpriteAnimation.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
    private int mFPS = 30;
    private string mPrefix = "";
    private bool mLoop = true;
    private UISprite mSprite;
    private float mDelta;
    private float mLastTime = -1f;
    private int mIndex;
    private bool mActive = true;
    private List<string> mSpriteNames = new List<string>();

    public string namePrefix
    {
        get { return mPrefix; }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    public bool loop
    {
        get { return mLoop; }
        set { mLoop = value; }
    }

    protected void Start()
    {
        RebuildSpriteList();
    }

    protected void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = mLastTime < 0f ? 0f : now - mLastTime;
        mLastTime = now;

        if (mActive && mSpriteNames.Count > 1 && mFPS > 0)
        {
            mDelta += delta;
            float rate = 1f / mFPS;
            if (rate < mDelta)
            {
                mDelta -= rate;
                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;
                    mActive = mLoop;
                }
                if (mActive)
                {
                    mSprite.spriteName = mSpriteNames[mIndex];
                }
            }
        }
    }

    private void RebuildSpriteList()
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        mSpriteNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
        {
            foreach (UISpriteData sprite in mSprite.atlas.spriteList)
            {
                if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
                {
                    mSpriteNames.Add(sprite.name);
                }
            }
            mSpriteNames.Sort();
        }
    }

    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = 0;
        mDelta = 0f;
        if (mSprite != null && mSpriteNames.Count > 0)
        {
            mSprite.spriteName = mSpriteNames[mIndex];
        }
    }
}
