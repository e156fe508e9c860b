// One short test a job of shared/JOBS.md, each through the example's scene, the back end's
// replacement and the engine stand-in, as a user would start it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    static App Start(Action beforeStart = null) => new App(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json"), beforeStart);

    [Fact]
    public void Job25_GridPlacesTenCellsInFourColumnsAndGrows()
    {
        using (Start())
        {
            Transform grid = App.Find("ModelList").transform;
            for (int i = 0; i < 10; i++) new GameObject("Cell" + i, typeof(RectTransform)).transform.parent = grid;
            App.Find("ModelPanel").SetActive(true);
            Engine.Frame();
            var layout = grid.GetComponent<FlexibleGridLayout>();
            Assert.Equal((3, 4), (layout.rows, layout.columns));
            Assert.Equal(3 * 200 + 2 * 20, ((RectTransform)grid).sizeDelta.y);
            Assert.Equal(new Vector2(220 + 100, -(440 + 100)), ((RectTransform)grid.GetChild(9)).anchoredPosition);
        }
    }
}
