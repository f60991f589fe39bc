// The game's helpers: collections, pools, resource paths and easing curves.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class HelperTests : GameTest
{
    [Fact]
    public void CyclicListIndexesAndCopiesFromItsOffset()
    {
        // With Offset 2, index i reads item (i + 2) mod 5. So [0] is 2, [-1] is 1, and [4] is 6
        // mod 5 = 1.
        CyclicList<int> list = new CyclicList<int> { 0, 1, 2, 3, 4 };
        list.Offset = 2;
        Assert.Equal(2, list[0]);
        Assert.Equal(1, list[-1]);
        Assert.Equal(1, list[4]);
        Assert.Equal(new[] { 2, 3, 4, 0, 1 }, list.ToArray());
        // Index 3 maps to (3 + 2) mod 5 = 0 in the underlying list. Offset -7 is normalised to -7
        // mod 5 = 3.
        list[3] = 9;
        Assert.Equal(9, ((System.Collections.Generic.List<int>)list)[0]);
        list.Offset = -7;
        Assert.Equal(3, list.Offset);
    }

    [Fact]
    public void ArrayHelperInsertsAndRemovesIntoNewArrays()
    {
        string[] letters = { "a", "b", "a" };
        // Inserting at the array's length appends; one position past the length throws. Remove
        // drops every matching item.
        Assert.Equal(new[] { "a", "x", "b", "a" }, letters.Insert(1, "x"));
        Assert.Equal(new[] { "a", "b", "a", "x" }, letters.Insert(3, "x"));
        Assert.Throws<ArgumentOutOfRangeException>(() => letters.Insert(4, "x"));
        Assert.Equal(new[] { "b", "a" }, letters.Remove("a"));
        // When nothing matches, Remove returns the very same array. The last assert shows that the
        // original array is never changed.
        Assert.Same(letters, letters.Remove("z"));
        Assert.Throws<ArgumentNullException>(() => letters.Remove<string, string>(null));
        Assert.Equal(new[] { "a", "b", "a" }, letters);
    }

    [Fact]
    public void SerializableDictionaryWritesXmlAndReadsItBack()
    {
        SerializableDictionary<string, int> counts = new SerializableDictionary<string, int> { { "coins", 5 }, { "props", 2 } };
        XmlSerializer xml = new XmlSerializer(typeof(SerializableDictionary<string, int>));
        StringWriter written = new StringWriter();
        xml.Serialize(written, counts);
        // Newlines and double spaces are stripped so the test can match a single item's XML shape.
        // An empty <dictionary /> element reads back as an empty dictionary.
        Assert.Contains("<item><key><string>coins</string></key><value><int>5</int></value></item>", written.ToString().Replace("\r", "").Replace("\n", "").Replace("  ", ""));

        var read = (SerializableDictionary<string, int>)xml.Deserialize(new StringReader(written.ToString()));
        Assert.Equal(counts.OrderBy(p => p.Key), read.OrderBy(p => p.Key));
        Assert.Empty((SerializableDictionary<string, int>)xml.Deserialize(new StringReader("<dictionary />")));
    }

    [Fact]
    public void ManagerKeepsEachRegistrantOnceAndDestroyEmptiesIt()
    {
        Manager<string> manager = new Manager<string>();
        // Register and Unregister report through their return value whether they changed anything,
        // so a duplicate or absent item gives false. Destroy also drops the collection itself.
        Assert.True(manager.Register("a"));
        Assert.False(manager.Register("a"));
        Assert.True(manager.Register("b"));
        Assert.Equal(2, manager.numRegistrants);
        Assert.True(manager.Unregister("a"));
        Assert.False(manager.Unregister("a"));
        Assert.Equal("b", manager.GetObjectAtIndex(0));
        manager.Destroy();
        Assert.Equal(0, manager.numRegistrants);
        Assert.Null(manager.collection);
    }

    [Fact]
    public void ObjectPoolHandsOutHiddenClonesAndTakesThemBack()
    {
        Transform prefab = new GameObject("Coin").transform;
        // The pool clones the prefab twice up front and keeps the clones inactive. After both are
        // handed out, none are available.
        ObjectPool<Transform> pool = new ObjectPool<Transform>(prefab, 2);
        Transform first = pool.Get(), second = pool.Get();
        Assert.NotSame(prefab, first);
        Assert.False(first.gameObject.activeSelf);
        Assert.False(pool.Available());
        first.gameObject.SetActive(true);
        pool.Recycle(first);
        // Recycling the same clone twice still leaves a single available entry. The pool also
        // keeps knowing about clones that are out, such as second.
        pool.Recycle(first);
        Assert.False(first.gameObject.activeSelf);
        Assert.Same(first, pool.Get());
        Assert.False(pool.Available());
        Assert.True(pool.Contains(second));
    }

    [Fact]
    public void ResourceAssetsLoadTheirPathThroughResources()
    {
        ResourceAudioClip clip = new ResourceAudioClip { path = "Audio/mux_title" };
        // The asset's name is the last segment of its path. LoadAsync completes at once, and a
        // path with nothing behind it gives null.
        Assert.Equal("mux_title", clip.Get().name);
        ResourceRequest request = clip.LoadAsync();
        Assert.True(request.isDone);
        Assert.Equal("mux_title", ((AudioClip)request.asset).name);
        Assert.Equal("bg", new ResourceAsset<Sprite> { path = "Art/bg" }.Get().name);
        Assert.Null(new ResourceTextAsset { path = "Missing/text" }.Get());
    }

    [Fact]
    public void EasingCurvesGiveTheirValues()
    {
        // QuadIn(1, 2) is (1/2)² = 0.25. QuadInOut(1.5, 2) is in its second half: 1 - 2(1 - 0.75)²
        // = 0.875. Inputs outside 0 to duration clamp to 0 and 1, and QuintIn(1, 2) is (1/2)⁵ =
        // 0.03125.
        Assert.Equal(0.25f, EasingUtility.QuadIn(1f, 2f));
        Assert.Equal(0.875f, EasingUtility.QuadInOut(1.5f, 2f));
        Assert.Equal(0f, EasingUtility.QuadInOut(-1f, 2f));
        Assert.Equal(1f, EasingUtility.QuadInOut(3f, 2f));
        Assert.Equal(0.5f, EasingUtility.SineInOut(1f, 2f), 5);
        // The Back curves overshoot: BackIn dips below 0 and BackOut rises above 1.
        Assert.True(EasingUtility.BackIn(0.42f, 1f) < -0.09f);
        Assert.True(EasingUtility.BackOut(0.58f, 1f) > 1.09f);
        Assert.Equal(0.03125f, EasingUtility.QuintIn(1f, 2f));
        Assert.Equal(0f, EasingUtility.easeOutElastic(0f, 1f));
        Assert.Equal(1f, EasingUtility.easeOutElastic(2f, 2f));
        Assert.Equal(1f, EasingUtility.BackIn(1f, 1f), 5);
    }
}
