/*
 * Each test loads one level with a fixed seed, so the round is the same on every run. It then
 * plays the round through Host.Run commands and checks the printed screen and the RobotManager.
 * Host keeps its scene and pressed object in static fields, so every test begins with its own
 * Load.
 */
using UnityEngine;
using Xunit;

// Each test plays the example's scene through its host, as a player would.
public class RobotBreakdownTests
{
    [Fact]
    public void StartingARoundShowsOneRobotWithTheLevelsTasks()
    {
        // Level 2 with seed 7 shows robot 2, with its Head to repair and its Chest and LeftArm to
        // replace.
        var rm = Host.Load(2, 7);
        var screen = Host.Screen();
        Assert.Contains("Robot1 inactive, Robot2 active, Robot3 inactive", screen);
        Assert.Equal(3, rm.Tasks.Count);
        Assert.Contains("[ ] REPAIR ROBOT'S Head\n  [ ] REPLACE ROBOT'S Chest\n  [ ] REPLACE ROBOT'S LeftArm\n", screen);
        Assert.Matches(@"Head +Repair +Repairable .*\n +Chest +Replace +Damaged .*\n +RightArm +Intact +Robot2 ", screen);
        // The camera and the current target start on the Head, which is the part of the first
        // listed task.
        Assert.Contains("Camera looks at the Head panel | CurrentTarget Robot2 Head", screen);
    }

    [Fact]
    public void HoldingRepairFillsTheBarAndChecksTheTask()
    {
        var rm = Host.Load(2, 7);
        Assert.Contains("RepairPart Head: Start Repair ! [                    ] 0.00", Host.Run("click Head/Repair"));
        Host.Run("press RepairPart/Hold");
        // After 3.5 s of holding, the part is repaired; 1.5 s later the task is checked, the panel
        // is closed and two of the three tasks remain.
        Assert.Contains("RepairPart Head: Part Repaired", Host.Run("wait 3.5"));
        var screen = Host.Run("wait 1.5");
        Assert.Contains("[x] REPAIR ROBOT'S Head", screen);
        Assert.Matches(@"Head +Intact +Robot2 ", screen);
        Assert.False(rm.RepairPart.activeSelf);
        Assert.Equal(2, rm.ToDoTasks);
        Assert.Contains("RobotHUD shown | robot's Animator off | task sound played", screen);
    }

    [Fact]
    public void LettingGoOfRepairEarlyDrainsTheBar()
    {
        var rm = Host.Load(2, 7);
        Assert.StartsWith("nothing at Chest/Repair can be clicked", Host.Run("click Chest/Repair"));
        Assert.False(rm.RepairPart.activeSelf);
        Host.Run("click Head/Repair");
        Host.Run("press RepairPart/Hold");
        // Held for 1 s, the bar reaches 0.32. Released, it loses 0.16 in 0.5 s, the same rate, and
        // one second later it rests at 0.00 with the task still open.
        Assert.Contains("0.32", Host.Run("wait 1"));
        Host.Run("release");
        Assert.Contains("0.16", Host.Run("wait 0.5"));
        var screen = Host.Run("wait 1");
        Assert.Contains("Repair In Progress... [                    ] 0.00", screen);
        Assert.Contains("[ ] REPAIR ROBOT'S Head", screen);
    }

    [Fact]
    public void DraggingTheRobotsOwnPartOntoTheBrokenOneChecksTheTask()
    {
        Host.Load(2, 7);
        var screen = Host.Run("click Chest/Replace");
        // There is one Chest button per robot, in robot order, and each shows its own robot's
        // icon.
        Assert.Contains("PartsPanel/0 Chest with icon Robot1 Chest\n  PartsPanel/1 Chest with icon Robot2 Chest\n  PartsPanel/2 Chest with icon Robot3 Chest", screen);
        screen = Host.Run("press PartsPanel/1");
        Assert.DoesNotContain("PartsPanel/", screen);
        Assert.Contains("Dragged: robot 2's Chest, Robot2", screen);
        // When the robot's own Chest is over the broken Chest, its material turns Triggered.
        Assert.Contains("Dragged: robot 2's Chest, Triggered, at 400 400", Host.Run("move 400 400"));
        // Touching the Spine as well, and leaving it, leaves the part placed on the Chest.
        Assert.Contains("Dragged: robot 2's Chest, Triggered, at 400 365", Host.Run("move 400 365"));
        Assert.Contains("Dragged: robot 2's Chest, Triggered, at 400 395", Host.Run("move 400 395"));
        screen = Host.Run("release");
        Assert.Contains("[x] REPLACE ROBOT'S Chest", screen);
        Assert.Matches(@"Chest +Intact +Robot2 ", screen);
        Assert.DoesNotContain("Dragged", screen);
    }

    [Fact]
    public void AnotherRobotsPartFliesOffScreenAndIsGone()
    {
        Host.Load(2, 7);
        Host.Run("click Chest/Replace");
        Host.Run("press PartsPanel/0");
        Assert.Contains("Dragged: robot 1's Chest, Untriggered, at 400 400", Host.Run("move 400 400"));
        Host.Run("release");
        // Robot 1's Chest, dropped on robot 2, is moved to -300 -300 within half a second and is
        // gone half a second later; the task stays unchecked.
        Assert.Contains("Dragged: robot 1's Chest, Robot1, at -300 -300", Host.Run("wait 0.5"));
        var screen = Host.Run("wait 0.5");
        Assert.DoesNotContain("Dragged", screen);
        Assert.Contains("[ ] REPLACE ROBOT'S Chest", screen);
    }

    // Level 3 asks for four tasks; this round has one damaged part, and its task is the last.
    [Fact]
    public void TheLastListedTaskFinishesTheLevel()
    {
        var rm = Host.Load(3, 35);
        Assert.Single(rm.Tasks);
        Host.Run("click LeftThigh/Replace");
        Host.Run("press PartsPanel/0");
        Host.Run("move 450 250");
        // Finishing the only task hides the HUD and plays the task sound.
        Assert.Contains("RobotHUD hidden | robot's Animator off | task sound played", Host.Run("release"));
        Object.FindObjectOfType<LookAtCamera>().ForceChangeTarget(1);
        Assert.Equal("Robot1 Head", rm.CurrentTarget.sprite.name);
        Assert.Contains("robot's Animator on", Host.Run("wait 1"));
        Assert.Contains("Level 3 |", Host.Run("wait 1.9"));
        // The level is still 3 after 2.9 s of waiting and becomes 4 within the next 0.1 s.
        Assert.Contains("Level 4 |", Host.Run("wait 0.1"));
    }
}
