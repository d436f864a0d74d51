/*
 * Exercises the development aids: the Logger's phase, category and debug-object masks with its
 * coloured debug squares, and the FPS overlay's labels, its Shift+A toggle and its silence while
 * time is stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DevAidTests : GameTest
{
    [Fact]
    public void LoggerOnceInitialisedLogsAllowedPhasesAndShowsColourSquaresByCategory()
    {
        Logger logger = ScriptableObject.CreateInstance<Logger>();
        // Only the NORMAL and ERROR categories, the Random phase and SuperBlockKey debug objects
        // are allowed; every assertion below follows from these three masks.
        logger.currentCatAllow = (TypeLog)EnumFlagAttribute.RestoreMaskIndex(new List<TypeLog> { TypeLog.NORMAL, TypeLog.ERROR });
        logger.currentLogPhaseGeneration = (PhaseGeneration)EnumFlagAttribute.RestoreMaskIndex(new List<PhaseGeneration> { PhaseGeneration.Random });
        logger.currentDebugLogGoAllow = (DebugLogGo)EnumFlagAttribute.RestoreMaskIndex(new List<DebugLogGo> { DebugLogGo.SuperBlockKey });
        // Logger.debugGo is static, so the finally block clears it whatever the outcome.
        try
        {
            logger.InitLogger();
            logger.OnValidate();
            RandomToolUtil.GenerateRepartitionPW(10f, 3, 2f);
            Assert.Contains("[Phase - Random] <<<<<<<[REPARTITION TOTAL", log.ToString());
            // Rejected once for a phase outside the mask and once for WARNING, a category outside
            // it.
            Assert.False(Logger.DebugLogGeneration(PhaseGeneration.Global, "other phase"));
            Assert.False(Logger.DebugLogGeneration(PhaseGeneration.Random, "warning", TypeLog.WARNING));
            Assert.True(Logger.CanDebugLogGenerationGo(DebugLogGo.Platform, DebugLogGo.SuperBlockKey));
            Assert.False(Logger.CanDebugLogGenerationGo(DebugLogGo.Platform));

            GameObject square = new GameObject("Square");
            Sprite view = Resources.Load<Sprite>("Debug/Square");
            IntPosition position = new IntPosition(3, 4);
            // Both calls use the same object, floor and square, so the second reuses the single
            // child and overwrites its colour and text: one child, red, showing "K2".
            Logger.DisplayDebugColorSquare(DebugLogGo.SuperBlockKey, new Floor(2, null), square, position, Color.green, 1, 1, "K", 1, 10, "DebugView", view);
            Logger.DisplayDebugColorSquare(DebugLogGo.SuperBlockKey, new Floor(2, null), square, position, Color.red, 1, 1, "K2", 1, 10, "DebugView", view);
            Assert.Equal(1, square.transform.childCount);
            GameObject debug = square.transform.GetChild(0).gameObject;
            Assert.Equal("DebugLogGoSuperBlockKey_2_SquareDebug_" + position.keyPosition, debug.name);
            SpriteRenderer sprite = debug.GetComponentInChildren<SpriteRenderer>();
            Assert.Equal(Color.red, sprite.color);
            Assert.Equal("DebugView", sprite.sortingLayerName);
            Assert.Equal("K2", debug.GetComponentInChildren<TextMesh>().text);

            // With no debug objects allowed for update, OnValidate hides the square; restoring the
            // allowed mask shows it again.
            logger.currentUpdateDebugLogGoAllow = 0;
            logger.OnValidate();
            Assert.False(debug.activeSelf);
            logger.currentUpdateDebugLogGoAllow = logger.currentDebugLogGoAllow;
            logger.OnValidate();
            Assert.True(debug.activeSelf);
            AssertNoException();
        }
        finally { Logger.debugGo = null; }
    }

    [Fact]
    public void FpsDisplayShowsFrameTimesAndShiftAToggles()
    {
        new GameObject("FPS").AddComponent<FPSDisplay>().calculeMinMax = true;
        Frames(120);
        // Each frame is expected to take 20 ms, shown as 1000 / 20 = 50 fps, with four labels per
        // frame.
        Assert.Equal("20.0 ms (50 fps)", GUI.drawnLabels[0]);
        Assert.Equal(4, GUI.drawnLabels.Count);

        // SetKey exposes a press to GetKeyDown only during the next frame. The first Frames(1)
        // hides the overlay, releasing A changes nothing, and pressing A again shows it.
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.A, true);
        Frames(1);
        Assert.Empty(GUI.drawnLabels);
        Input.SetKey(KeyCode.A, false);
        Frames(1);
        Assert.Empty(GUI.drawnLabels);
        Input.SetKey(KeyCode.A, true);
        Frames(1);
        Assert.Equal(4, GUI.drawnLabels.Count);

        // Labels are expected to stop while time is stopped.
        Time.timeScale = 0f;
        Frames(1);
        Assert.Empty(GUI.drawnLabels);
        AssertNoException();
    }
}
