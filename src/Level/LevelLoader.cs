/*
 * Builds the interactive content of one stage once its scene is loaded. A single switch on the
 * stage number places doors, platforms, elevators, boxes, barrels, hazards, sounds and pickups at
 * fixed level coordinates. Each object goes to the current screen's model, drawable-batch, sprite
 * or sound list, or to ProcessManager. A few mutable locals, above all pos, vel, rectSize and the
 * block-size vectors, are reused for every object, so each placement rewrites the fields it needs
 * before the by-ref call. Profile and game-setting flags decide which optional pieces appear, and
 * each case finishes by preloading the particle emitters and enemies it uses.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Items;
using Trashman.ParticleEffects;
using Trashman.Screens;
using Trashman.Weapons;
using X10.FRB;

namespace Trashman.Level
{
    public partial class LevelLoader
    {
        /// <summary>
        /// Called with a stage number: 1 through 5 each have a case, and any other value matches
        /// none, so nothing is placed and the method returns quietly. Cases 2 and 5 read
        /// _currentScreen.LastLoadedScene and cast _currentScreen to PlayScreen, so the scene must
        /// already be loaded into a PlayScreen; the cast throws InvalidCastException on any other
        /// screen type. Objects are built in code order, and each one's Create call receives pos by
        /// reference at the moment it runs, so the order of field writes to pos matters more than
        /// the order of objects.
        /// </summary>
        private void LoadLevelObject(int stageNumber)
        {
            // Locals declared inside one case, such as pos, vel, rectSize, blastDoor, sound or
            // destroyableObject, are scoped to the whole switch block, so later cases reuse them.
            // C# definite assignment does not flow from one case into another, because control
            // jumps straight to the matching label. That is why cases 2 to 5 assign pos, vel and
            // the size vectors again before first use instead of relying on values set in case 1.
            switch (stageNumber)
            {
                // Stage one: energy blockers, a row of junkyard blast doors, a moving platform, a
                // grenade wall, an elevator with two floors, a moveable object, preloaded enemies
                // and up to two data cubes.
                case 1:
                    // Every BlastDoor in this case receives this 4 by 12 size by reference. The
                    // later size changes go through rectSize, a separate local, so the doors keep
                    // seeing 4 by 12.
                    Vector2 blockSize = new Vector2(4, 12);
                    // pos is written field by field before each placement and handed by reference
                    // to Create. Fields that are not rewritten carry over from the previous
                    // object, so a Z set for one object stays in force until the next explicit Z
                    // assignment.
                    Vector3 pos = Vector3.Zero;
                    // vel is filled with coordinates in the same range as pos, for example 1568
                    // and 24 below, and passed beside pos as a second point rather than as a
                    // speed.
                    Vector3 vel = Vector3.Zero;
                    // Left unassigned here. It becomes definitely assigned once both X and Y are
                    // written, since Vector2 has only those two fields, and that has to happen
                    // before it can be passed by ref.
                    Vector2 rectSize;

                    // The returned object is not kept, so whatever makes this blocker part of the
                    // level has to happen inside the EnergyBlocker constructor. It is centred at
                    // (1012, 48.5) with size 11 by 7.5.
                    new EnergyBlocker(new Vector3(1012, 48.5f, 0), new Vector2(11, 7.5f));
                    // The lower blocker at (1012, 36) is added only when the current player lacks
                    // PrototypeSuit. With the suit, just the upper blocker above it is placed.
                    if (!GameSetting.CurrentPlayer.PrototypeSuit)
                    {
                        new EnergyBlocker(new Vector3(1012, 36, 0), new Vector2(11, 4));
                    }

                    // The doors in this file follow one sequence: construct with size, two
                    // Direction values, a flag, two numbers and a name, then Create at pos, set
                    // Activate, and add the model returned by AttachModel to ModelList. Door names
                    // restart at door1 in each stage.
                    var blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door1");
                    // Z is set to 0 here and then left alone, so the doors and the platform that
                    // follow inherit Z 0 until the elevator changes it.
                    pos.X = 476; pos.Y = 140; pos.Z = 0;
                    blastDoor.Create(ref pos,true);
                    // Activate is chosen per door. In this stage door2 and door9 are created with
                    // Activate false and the other doors with true.
                    blastDoor.Activate = true;
                    // AttachModel returns the model it loads from the content path, and that
                    // return value is what ModelList holds. Discarding it would leave the door
                    // without a drawn model in the screen's list.
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // Only the name and X change from door1. Y stays 140, and Z stays 0 from the
                    // earlier assignment.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door2");
                    pos.X = 596; pos.Y = 140; 
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door3");
                    pos.X = 812; pos.Y = 140;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // door4 is the one door in this stage built with the flag false and
                    // Direction.Left as its second direction. It also sits lower, at Y 44.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, false, Direction.Left, 40, 50, "door4");
                    pos.X = 1132; pos.Y = 44; 
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    //elevator
                    rectSize.X = 32; rectSize.Y = 4;
                    // A 32 by 4 platform that takes two models, left and right, each attached and
                    // added to ModelList separately.
                    LargeFloatingPlatform platformX = new LargeFloatingPlatform(ref rectSize, "lfp1");
                    pos.X = 1568; pos.Y = 124;
                    // The second point (1568, 24) shares X with the start (1568, 124), so the pair
                    // describes a purely vertical span of 100 units below the creation point.
                    vel.X = 1568; vel.Y = 24; vel.Z = 0;
                    // Created at the upper end of its span, the same point that is then given to
                    // SetMoveDirection as the start.
                    platformX.Create(ref pos, true);
                    // Both points are passed by reference together with the number 250 and three
                    // flags. Only the last flag is true for this platform.
                    platformX.SetMoveDirection(ref pos, ref vel, 250, false, false, true);
                    // Both halves use the same 4 by 1 platform model. Each AttachModel call
                    // returns its own model instance for ModelList.
                    _currentScreen.ModelList.Add(platformX.AttachLeftModel("Content/LVL/GRP/Model/LV_platform4x1"));
                    _currentScreen.ModelList.Add(platformX.AttachRightModel("Content/LVL/GRP/Model/LV_platform4x1"));

                    // Placed at Y 28 near the bottom of the platform span, while door6 sits at Y
                    // 172 above it.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door5");
                    pos.X = 1612; pos.Y = 28; 
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door6");
                    pos.X = 1700; pos.Y = 172;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // rectSize is rewritten to 16 by 16 for the grenade wall. The platform already
                    // received its 32 by 4 value.
                    rectSize.X = 16;
                    rectSize.Y = 16;
                    // A 16 by 16 object named gas1. Its model is adjusted after AttachModel,
                    // because the Model property is used only once a model is attached.
                    GrenadeDestroyableObject destroyableObject = new GrenadeDestroyableObject(ref rectSize, "gas1");
                    pos.X = 1752; pos.Y = 64;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    // Uniform 1.3333 scale on all three axes, applied after the model exists.
                    destroyableObject.Model.ScaleX = 1.3333f;
                    destroyableObject.Model.ScaleY = 1.3333f;
                    destroyableObject.Model.ScaleZ = 1.3333f;
                    // Moves the model 16 units down relative to the object's position, then turns
                    // it a quarter turn about Y, since Math.PI / 2 is 90 degrees.
                    destroyableObject.Model.RelativeY = -16;
                    destroyableObject.Model.RelativeRotationY = (float)(Math.PI / 2);

                    
                    // 16 by 4 for the elevator. The moveable object further down also receives
                    // this value, because rectSize is not written again before it.
                    rectSize.X = 16; rectSize.Y = 4;
                    Elevator elevatorY = new Elevator(ref rectSize, "ele1");
                    // Z is -12 for the elevator only. The next door rewrites Z to 0; otherwise the
                    // doors after it would inherit -12.
                    pos.X = 2288; pos.Y = 156; pos.Z = -12;
                    // Here the floors are added before Create, in the order 156 then 12, which
                    // matches the creation Y of 156 for the first entry. The stage-two elevators
                    // add their floors after Create instead.
                    elevatorY.AddFloor(156);
                    elevatorY.AddFloor(12);
                    elevatorY.Create(ref pos, true);
                    // SettleFloor and InitialFloor are both 1 here, whereas both stage-two
                    // elevators use 0. The values refer to the floor list built above, which holds
                    // 156 then 12.
                    elevatorY.SettleFloor = 1;
                    elevatorY.InitialFloor = 1;
                    elevatorY.Activate = true;
                    _currentScreen.ModelList.Add(elevatorY.AttachModel("Content/LVL/GRP/Model/LV1_elevator_4"));

                    // Z goes back to 0 before the door is created, undoing the elevator's -12. The
                    // constructor is called after pos is set here, the reverse of earlier doors,
                    // which makes no difference because the door only reads pos in Create.
                    pos.X = 2340; pos.Y = 28; pos.Z = 0;
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door7");
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    pos.X = 2524; pos.Y = 28; 
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door8");
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // door9 at X 2708 is the second door in this stage created with Activate
                    // false.
                    pos.X = 2708; pos.Y = 28; 
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door9");
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // door10 is placed at X 1524, between door4 and door5, so the door numbering
                    // does not follow the X order.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door10");
                    pos.X = 1524; pos.Y = 140; 
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // rectSize still holds 16 by 4 from the elevator, so this moveable object gets
                    // the same footprint. It sits at (2288, 4, 0), directly below the elevator's
                    // X, with Z 0 from the last door.
                    var mov = new MoveableObject(ref rectSize, "mv1");
                    pos.X = 2288; pos.Y = 4;
                    mov.Create(ref pos, true);

                    // Registers the landing-impact emitter with the once-emit particle pool under
                    // the given key. Code that emits by that name then finds it already loaded.
                    OnceEmitParticlePool.Instance.LoadParticle("ares_landing_impact",
                        new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterares_landing_impact());

                    // PreCloneEnemy is given a type name and a count (5, 6 and 8 here), while
                    // LoadEnemy below takes only a name. Both go through the single EnemyFactory
                    // instance.
                    EnemyFactory.GetInstance().PreCloneEnemy("PodShocker", 5);
                    EnemyFactory.GetInstance().PreCloneEnemy("FlyingPod", 6);
                    EnemyFactory.GetInstance().PreCloneEnemy("Turret", 8);
                    EnemyFactory.GetInstance().LoadEnemy("ZytronWalkerBoss");
                    EnemyFactory.GetInstance().LoadEnemy("GoliathTurret");
                    EnemyFactory.GetInstance().LoadEnemy("Goliath");

                    // Cubes are dropped only when the profile's AcquiredData lacks their id, so a
                    // cube collected in an earlier run does not come back. Here id 1 controls the
                    // first cube and id 5 the second.
                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(1))
                    {
                        // Z is set explicitly because the last placement left pos at the moveable
                        // object's coordinates.
                        pos.X = 776; pos.Y = 40; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Valkyl, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(5))
                    {
                        // Dropped at X 2288, the elevator column, at Y 216, which is above the
                        // elevator's higher floor of 156.
                        pos.X = 2288; pos.Y = 216; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Zytron, true).Drop(ref pos);
                    }
                    break;
                // CENTRAL PHILEN
                case 2:
                    // Scans the models placed by the loaded scene and starts the ones whose names
                    // contain ROT_L or ROT_R rotating. Contains matches anywhere in the name, and
                    // because of the else-if a name containing both markers gets only the ROT_L
                    // speed.
                    foreach (PositionedModel p in _currentScreen.LastLoadedScene.PositionedModels)
                    {
                        // ROT_L models are added with -0.3 and ROT_R models with 0.3, so the two
                        // groups turn in opposite directions. The cast to PlayScreen requires that
                        // screen type.
                        if (p.Name.Contains("ROT_L"))
                        {
                            ((PlayScreen) _currentScreen).RotateModelList.Add(p, -0.3f);
                            // Automatic updating is switched on only for models added to the
                            // rotate list. The other scene models are left as the scene loaded
                            // them.
                            p.IsAutomaticallyUpdated = true;
                        }
                        else if (p.Name.Contains("ROT_R"))
                        {
                            ((PlayScreen) _currentScreen).RotateModelList.Add(p, 0.3f);
                            p.IsAutomaticallyUpdated = true;
                        }
                    }

                    // Three door and box sizes for this stage: 4 by 12 for doors, 8 by 8 and 12 by
                    // 12 for boxes and barrels.
                    Vector2 blockSmall = new Vector2(4,12);
                    Vector2 blockMid = new Vector2(8,8);
                    Vector2 blockLarge = new Vector2(12,12);
                    // pos and vel have to be assigned again in this case, since entry here skips
                    // case 1's assignments.
                    pos = Vector3.Zero;
                    vel = Vector3.Zero;

                    // rectSize was only ever assigned field by field in case 1, so it is assigned
                    // whole here before its fields are written and it is passed by ref.
                    rectSize = Vector2.Zero;
                    rectSize.X = 16; rectSize.Y = 4;
                    // A 16 by 4 FloatingPlatform named lift1. It is created at Y 708, but its
                    // travel is given by the two points below.
                    FloatingPlatform liftPlatform = new FloatingPlatform(ref rectSize, "lift1");
                    pos.X = 40; pos.Y = 708; pos.Z = 0;
                    liftPlatform.Create(ref pos, true);
                    // pos is rewritten to the start point (40, 772) after Create. Create received
                    // pos by reference, so the start is set again instead of relying on what pos
                    // holds afterwards.
                    pos.X = 40; pos.Y = 772; pos.Z = 0;
                    vel.X = 40; vel.Y = 628; vel.Z = 0;
                    // The start (40, 772) and the second point (40, 628) lie 144 units apart
                    // vertically. Only the middle of the three flags is true for this lift.
                    liftPlatform.SetMoveDirection(ref pos, ref vel, 16, false, true, false);
                    _currentScreen.ModelList.Add(liftPlatform.AttachModel("Content/LVL/GRP/Model/LV2_elevator_4"));
                    // Raises the lift model 4 units and pushes it back 10 units in Z relative to
                    // the platform's position.
                    liftPlatform.Model.RelativePosition.Y = 4;
                    liftPlatform.Model.RelativePosition.Z = -10;

                    
                    // Breakable boxes take an extra number, 40, in Create. Unlike the doors, the
                    // object itself is added to DrawableBatchList, so AttachModel's return value
                    // is not stored.
                    BreakableObject boxX = new BreakableObject(ref blockMid, "box0");
                    pos.X = 232; pos.Y = 632; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    // box0 is the one breakable box in this case with CollideWithLevel switched
                    // off. The others keep whatever Create leaves.
                    boxX.CollideWithLevel = false;
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockMid, "box1");
                    pos.X = 344; pos.Y = 632; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockMid, "box2");
                    pos.X = 360; pos.Y = 632; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    // box3 uses the 12 by 12 size and sits 4 units higher than its 8 by 8
                    // neighbours at Y 632.
                    boxX = new BreakableObject(ref blockLarge, "box3");
                    pos.X = 380; pos.Y = 636; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockMid, "box4");
                    pos.X = 424; pos.Y = 672; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockMid, "box5");
                    pos.X = 528; pos.Y = 640; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockMid, "box6");
                    pos.X = 576; pos.Y = 672; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockMid, "box7");
                    pos.X = 592; pos.Y = 640; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockLarge, "box8");
                    pos.X = 892; pos.Y = 596; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockLarge, "box10");
                    pos.X = 900; pos.Y = 204; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    // boxSP is a smaller 6 by 6 box at Z 1, in front of the other boxes at Z -2.
                    // The ZytronWalker data cube later drops 16 units above it, at (766, 266).
                    rectSize.X = 6; rectSize.Y = 6;
                    BreakableObject box0 = new BreakableObject(ref rectSize, "boxSP");
                    pos.X = 766; pos.Y = 250; pos.Z = 1; box0.Create(ref pos, 40, true);
                    box0.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(box0);


                    boxX = new BreakableObject(ref blockLarge, "box11");
                    pos.X = 2266; pos.Y = 196; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    boxX = new BreakableObject(ref blockLarge, "box12");
                    pos.X = 2242; pos.Y = 196; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    //barrel
                    Barrel barrel = new Barrel(ref blockLarge, "barrel0");
                    pos.X = 2242; pos.Y = 220; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    barrel.CollideWithLevel = true;
                    _currentScreen.DrawableBatchList.Add(barrel);

                    barrel = new Barrel(ref blockLarge, "barrel1");
                    pos.X = 2080; pos.Y = 196; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    barrel.CollideWithLevel = true;
                    _currentScreen.DrawableBatchList.Add(barrel);

                    barrel = new Barrel(ref blockLarge, "barrel2");
                    pos.X = 2056; pos.Y = 196; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    barrel.CollideWithLevel = true;
                    _currentScreen.DrawableBatchList.Add(barrel);

                    barrel = new Barrel(ref blockLarge, "barrel3");
                    pos.X = 2048; pos.Y = 220; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    barrel.CollideWithLevel = true;
                    _currentScreen.DrawableBatchList.Add(barrel);

                    // Shares the name barrel3 with the previous barrel. It uses the 8 by 8 size
                    // and sits at X 2048, 16 units above it.
                    barrel = new Barrel(ref blockMid, "barrel3");
                    pos.X = 2048; pos.Y = 236; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    barrel.CollideWithLevel = true;
                    _currentScreen.DrawableBatchList.Add(barrel);

                    // A ModelObject, not a batch object, so it goes into ModelList through
                    // AttachModel's return value. Its model is scaled 1.5 on every axis and
                    // lowered 12 units.
                    ModelObject smallBoxX = new ModelObject(ref blockLarge, "box16");
                    pos.X = 2072; pos.Y = 220; pos.Z = -2; smallBoxX.Create(ref pos, true);
                    smallBoxX.CollideWithLevel = true;
                    _currentScreen.ModelList.Add(smallBoxX.AttachModel("Content/LVL/GRP/Model/SM_lv2_box"));
                    smallBoxX.Model.ScaleX = 1.5f; smallBoxX.Model.ScaleY = 1.5f; smallBoxX.Model.ScaleZ = 1.5f;
                    smallBoxX.Model.RelativeY = -12;


                    // Stands alone at (1800, 148), away from the barrel cluster around X 2050 to
                    // 2270.
                    boxX = new BreakableObject(ref blockLarge, "box25");
                    pos.X = 1800; pos.Y = 148; pos.Z = -2; boxX.Create(ref pos, 40, true);
                    boxX.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(boxX);

                    // The stage-two doors use the 4 by 12 blockSmall size and the LV_gate model
                    // instead of the junkyard gate. Each one resets Z to 0 explicitly because
                    // boxes nearby were placed at Z -2.
                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door1");
                    pos.X = 284; pos.Y = 644; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // door2 is created with Activate false, as are door8, door12 and door18 later
                    // in this stage.
                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door2");
                    pos.X = 404; pos.Y = 644; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door3");
                    pos.X = 716; pos.Y = 644; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // door5 and door6 share X 1028, stacked at Y 660 and 572, and both are built
                    // with the flag false.
                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, false, Direction.Right, 40, 50, "door5");
                    pos.X = 1028; pos.Y = 660; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, false, Direction.Right, 40, 50, "door6");
                    pos.X = 1028; pos.Y = 572; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door7");
                    pos.X = 1220; pos.Y = 204; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door8");
                    pos.X = 1340; pos.Y = 204; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door9");
                    pos.X = 1588; pos.Y = 204; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // Resets rectSize to 16 by 4 for the elevator. The second elevator below
                    // reuses the same value without rewriting it.
                    rectSize.X = 16; rectSize.Y = 4;
                    // Here the floors are added after Create, at 188 then 364, and the first floor
                    // equals the creation Y of 188. Both floor indices are 0.
                    Elevator elevator = new Elevator(ref rectSize, "lift2");
                    pos.X = 1616; pos.Y = 188; pos.Z = 0;
                    elevator.Create(ref pos, true);
                    elevator.AddFloor(188);
                    elevator.AddFloor(364);
                    elevator.SettleFloor = 0;
                    elevator.InitialFloor = 0;
                    elevator.Activate = true;
                    _currentScreen.ModelList.Add(elevator.AttachModel("Content/LVL/GRP/Model/LV2_elevator_4"));
                    // Pushes the elevator model 10 units back in Z relative to the elevator.
                    elevator.Model.RelativePosition.Z = -10;

                    // door10 uses 48 instead of 50 as its last number; door14 is the other door in
                    // this stage with 48.
                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 48, "door10");
                    pos.X = 1644; pos.Y = 380; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door11");
                    pos.X = 1924; pos.Y = 380; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door12");
                    pos.X = 2076; pos.Y = 380; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // Three explosive boxes rise in steps of 48 in X and 24 in Y: (2180, 380),
                    // (2228, 404), (2276, 428). Their models are scaled 1.5 in X and Y only, and
                    // lowered 12 units.
                    Barrel barrelX = new Barrel(ref blockLarge, "bbox1");
                    pos.X = 2180; pos.Y = 380; pos.Z = -2; barrelX.Create(ref pos, 40, true);
                    barrelX.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrelX);
                    barrelX.Model.ScaleX = 1.5f; barrelX.Model.ScaleY = 1.5f;
                    barrelX.Model.RelativeY = -12;

                    barrelX = new Barrel(ref blockLarge, "bbox2");
                    pos.X = 2228; pos.Y = 404; pos.Z = -2; barrelX.Create(ref pos, 40, true);
                    barrelX.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrelX);
                    barrelX.Model.ScaleX = 1.5f; barrelX.Model.ScaleY = 1.5f;
                    barrelX.Model.RelativeY = -12;

                    barrelX = new Barrel(ref blockLarge, "bbox3");
                    pos.X = 2276; pos.Y = 428; pos.Z = -2; barrelX.Create(ref pos, 40, true);
                    barrelX.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrelX);
                    barrelX.Model.ScaleX = 1.5f; barrelX.Model.ScaleY = 1.5f;
                    barrelX.Model.RelativeY = -12;

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door13");
                    pos.X = 2388; pos.Y = 380; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // rectSize is still 16 by 4 from the previous elevator. The floor order is
                    // reversed here, 364 then 188, so floor 0 again matches the creation Y, this
                    // time 364.
                    Elevator elevatorX = new Elevator(ref rectSize, "lift3");
                    pos.X = 2416; pos.Y = 364; pos.Z = 0;
                    elevatorX.Create(ref pos, true);
                    elevatorX.AddFloor(364);
                    elevatorX.AddFloor(188);
                    elevatorX.SettleFloor = 0;
                    elevatorX.InitialFloor = 0;
                    elevatorX.Activate = true;
                    _currentScreen.ModelList.Add(elevatorX.AttachModel("Content/LVL/GRP/Model/LV2_elevator_4"));
                    elevatorX.Model.RelativePosition.Z = -10;

                    // door14 and door15 open toward Direction.Left, unlike most doors in this
                    // stage.
                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Left, 40, 48, "door14");
                    pos.X = 2388; pos.Y = 204; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Left, 40, 50, "door15");
                    pos.X = 1884; pos.Y = 204; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door16");
                    pos.X = 1884; pos.Y = 92; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // Each conveyor gets a size, the number 30, two flags and a name. AttachModel
                    // returns several models here, so AddRange is used. Y stays 4 for every
                    // conveyor below; only the width is rewritten.
                    rectSize.X = 32; rectSize.Y = 4;
                    Conveyor conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor1");
                    pos.X = 2008; pos.Y = 92; pos.Z = 0;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    // The first flag is false for conveyor1 and true here; the conveyors below mix
                    // the two values. The second flag is true for every conveyor in this case.
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor2");
                    pos.X = 2104; pos.Y = 92; pos.Z = 0;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    // Widths vary from 8 to 68. Since rectSize is a single local, each new width
                    // has to be written before its constructor call.
                    rectSize.X = 48;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor3");
                    pos.X = 2200; pos.Y = 116; pos.Z = 0;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 32;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor4");
                    pos.X = 2280; pos.Y = 84; pos.Z = 0;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor5");
                    pos.X = 1744; pos.Y = 212; pos.Z = 0;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 20;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor6");
                    pos.X = 1820; pos.Y = 220; pos.Z = 0;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor7");
                    // From conveyor7 onward pos.Z is written as -2, so those conveyors sit behind
                    // the earlier ones at Z 0.
                    pos.X = 2416; pos.Y = 68; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor8");
                    pos.X = 2480; pos.Y = 68; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 32;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor9");
                    pos.X = 2624; pos.Y = 92; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 32;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor10");
                    pos.X = 2552; pos.Y = 124; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 48;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor11");
                    pos.X = 2600; pos.Y = 284; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 48;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor12");
                    pos.X = 2600; pos.Y = 396; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor13");
                    pos.X = 2636; pos.Y = 220; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor14");
                    pos.X = 2672; pos.Y = 252; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));


                    rectSize.X = 32;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor15");
                    pos.X = 2584; pos.Y = 428; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor16");
                    pos.X = 2536; pos.Y = 364; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 68;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor17");
                    pos.X = 2668; pos.Y = 180; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 8;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor18");
                    pos.X = 2512; pos.Y = 148; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    // conveyor19 lies far from the others, at (792, 228), the same spot as the
                    // first machines sound below.
                    rectSize.X = 40;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor19");
                    pos.X = 792; pos.Y = 228; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor20");
                    pos.X = 2752; pos.Y = 68; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 16;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor21");
                    pos.X = 2728; pos.Y = 100; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 12;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor22");
                    pos.X = 2780; pos.Y = 116; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 20;
                    conveyorX = new Conveyor(ref rectSize, 30, false, true, "conveyor23");
                    pos.X = 2764; pos.Y = 148; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    rectSize.X = 24;
                    conveyorX = new Conveyor(ref rectSize, 30, true, true, "conveyor24");
                    pos.X = 2204; pos.Y = 188; pos.Z = -2;
                    conveyorX.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyorX.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    //surge
                    rectSize.X = 192;
                    rectSize.Y = 8;
                    ElectricSurge surge = new ElectricSurge(ref rectSize, 200, "lava1");
                    pos.X = 2152; pos.Y = 48; pos.Z = 0;
                    surge.Create(ref pos, false);

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door17");
                    pos.X = 2388; pos.Y = 92; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door18");
                    pos.X = 2508; pos.Y = 92; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Left, 40, 50, "door19");
                    pos.X = 2508; pos.Y = 492; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door20");
                    pos.X = 2764; pos.Y = 556; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, false, Direction.Left, 40, 50, "door21");
                    pos.X = 2884; pos.Y = 444; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door22");
                    pos.X = 3172; pos.Y =412; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    blastDoor = new BlastDoor(ref blockSmall, Direction.Up, true, Direction.Right, 40, 50, "door23");
                    pos.X = 3776; pos.Y = 412; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate"));

                    // Region shared by the first background conveyor and the first crane. A
                    // FlatRedBall AxisAlignedRectangle's scales are half-extents, so this covers X
                    // 892 to 1340 and Y 184 to 264.
                    AxisAlignedRectangle regionX = new AxisAlignedRectangle();
                    regionX.ScaleX = 224;
                    regionX.ScaleY = 40;
                    regionX.Position = new Vector3(1116, 224, 0);
                    // Both points sit at Z -66, behind the play plane. The second point differs
                    // from the first by only 2 in X and 8 in Y.
                    pos.X = 1030; pos.Y = 186; pos.Z = -66;
                    vel.X = 1028; vel.Y = 194; vel.Z = -66;
                    // The background conveyor takes four numbers, two points by reference, the
                    // number 220, three flags, the region, a null, the PodBodyDisappear method of
                    // this class, and a name. It is added to ProcessManager after its models are
                    // added to ModelList.
                    BackgroundConveyor backgroundConveyor = new BackgroundConveyor(4, 28, 3, 2, 
                        ref pos, ref vel, 220, false, false, true, regionX, null,
                        PodBodyDisappear, "bgConveyor1");
                    _currentScreen.ModelList.AddRange(backgroundConveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));
                    ProcessManager.AddProcess(backgroundConveyor);


                    // The crane starts at Z -120 with its second point at Z -66, the same depth as
                    // the conveyor it serves.
                    pos.X = 1064; pos.Y = 234; pos.Z = -120;
                    vel.X = 1064; vel.Y = 234; vel.Z = -66;
                    // The crane gets the same region, four methods of this class as callbacks, and
                    // the conveyor object built just above. That conveyor has to exist before this
                    // call.
                    Crane crane = new Crane(ref pos, ref vel, 32, 0.5f, regionX,
                         DrawPodBody, DropPodBody, StartDrawPodBody, StartDropPodBody, backgroundConveyor, "crane1");
                    _currentScreen.ModelList.Add(crane.AttachModel("Content/LVL/GRP/Model/SM_crain"));
                    ProcessManager.AddProcess(crane);

                    // Covers X 1208 to 1352 and Y 184 to 248, to the right of the first region.
                    AxisAlignedRectangle regionZ = new AxisAlignedRectangle();
                    regionZ.ScaleX = 72;
                    regionZ.ScaleY = 32;
                    regionZ.Position = new Vector3(1280, 216, 0);
                    pos.X = 1280; pos.Y = 186; pos.Z = -34;
                    vel.X = 0; vel.Y = 0; vel.Z = 0;
                         // The backgroundConveyor local now points at the second conveyor, but the
                         // first one is still held by crane1 and by ProcessManager. This conveyor
                         // has a zero second point, speed 0 and no callbacks, and no crane is
                         // paired with it.
                         backgroundConveyor = new BackgroundConveyor(4, 4, 3, 2,
                      ref pos, ref vel, 0, false, true, true, regionZ, null, null, "bgConveyor2");
                    _currentScreen.ModelList.AddRange(backgroundConveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));
                    
                    ProcessManager.AddProcess(backgroundConveyor);

                    // Covers X 2088 to 2520 and Y 72 to 168, the second crane zone.
                    AxisAlignedRectangle regionY = new AxisAlignedRectangle();
                    regionY.ScaleX = 216;
                    regionY.ScaleY = 48;
                    regionY.Position = new Vector3(2304, 120, 0);
                    pos.X = 2308; pos.Y = 72; pos.Z = -66;
                    vel.X = 2320; vel.Y = 80; vel.Z = -66;
                    // Same layout as the first background conveyor, with 14 instead of 28 as the
                    // second number and 100 instead of 220 after the points.
                    backgroundConveyor = new BackgroundConveyor(4, 14, 3, 2,
                        ref pos, ref vel, 100, false, false, true, regionY, null,
                        PodBodyDisappear, "bgConveyor3");
                    _currentScreen.ModelList.AddRange(backgroundConveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    ProcessManager.AddProcess(backgroundConveyor);

                    pos.X = 2320; pos.Y = 120; pos.Z = -120;
                    vel.X = 2320; vel.Y = 120; vel.Z = -66;
                    // crane2 is paired with bgConveyor3 and regionY, in the same way as crane1
                    // with bgConveyor1.
                    crane = new Crane(ref pos, ref vel, 32, 0.5f, regionY,
                        DrawPodBody, DropPodBody, StartDrawPodBody, StartDropPodBody,backgroundConveyor, "crane2");
                    _currentScreen.ModelList.Add(crane.AttachModel("Content/LVL/GRP/Model/SM_crain"));
                    ProcessManager.AddProcess(crane);

                    // Like bgConveyor2, this conveyor has no second point, no speed and no
                    // callbacks. Its region covers X 2376 to 2520 and Y 76 to 140.
                    AxisAlignedRectangle regionX2 = new AxisAlignedRectangle();
                    regionX2.ScaleX = 72;
                    regionX2.ScaleY = 32;
                    regionX2.Position = new Vector3(2448, 108, 0);
                    pos.X = 2448; pos.Y = 72; pos.Z = -34;
                    vel.X = 0; vel.Y = 0; vel.Z = 0;
                    backgroundConveyor = new BackgroundConveyor(4, 4, 3, 2,
                      ref pos, ref vel, 0, false, true, true, regionX2, null, null, "bgConveyor4");
                    _currentScreen.ModelList.AddRange(backgroundConveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    ProcessManager.AddProcess(backgroundConveyor);

                    //break box
                    RewardBox rewardBox = new RewardBox(ref blockMid, "rewardBox1");
                    pos.X = 2811; pos.Y = 472; pos.Z = -2; rewardBox.Create(ref pos, 40, true);
                    rewardBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(rewardBox);

                    rewardBox = new RewardBox(ref blockMid, "rewardBox2");
                    pos.X = 2837; pos.Y = 472; pos.Z = -2; rewardBox.Create(ref pos, 40, true);
                    rewardBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(rewardBox);

                    
                    rectSize.X = 16; rectSize.Y = 24;
                    // A 16 by 24 regeneration area at (968, 424), created with true and without a
                    // model.
                    RegenerateArea regenerateArea = new RegenerateArea(ref rectSize, "regen1");
                    pos.X = 968; pos.Y = 424; pos.Z = 0;
                    regenerateArea.Create(ref pos, true);

                    // These three explosive boxes sit under the fourth and fifth barrel-dropper
                    // areas, whose creation point is (3028, 560).
                    Barrel gasBarrel = new Barrel(ref blockLarge, "boxb1");
                    pos.X = 3028; pos.Y = 556; pos.Z = -2; gasBarrel.Create(ref pos, 40, true);
                    gasBarrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(gasBarrel);

                    gasBarrel = new Barrel(ref blockLarge, "boxb2");
                    pos.X = 3000; pos.Y = 596; pos.Z = -2; gasBarrel.Create(ref pos, 40, true);
                    gasBarrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(gasBarrel);

                    gasBarrel = new Barrel(ref blockLarge, "boxb3");
                    pos.X = 3056; pos.Y = 596; pos.Z = -2; gasBarrel.Create(ref pos, 40, true);
                    gasBarrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(gasBarrel);

                    // The boss-stage blocks are laid out left to right from X 3216, with curX
                    // advancing 52 per block.
                    float curX = 3216;
                    // Eleven blocks: even indices get a 32 by 36 block at Y 364, odd indices a 20
                    // by 12 block at Y 388. Block 0 is at X 3216, block 1 at 3268, and block 10 at
                    // 3216 + 10 × 52 = 3736.
                    CarrionStageBlock[] boss3StageBlock = new CarrionStageBlock[11];
                    for (int i = 0; i < boss3StageBlock.Length; i++ )
                    {
                        if (i%2 == 0)
                        {
                            // The name includes the index, giving BossStageBlock0 to
                            // BossStageBlock10.
                            boss3StageBlock[i] = new CarrionStageBlock(new Vector2(32, 36), "BossStageBlock"+i.ToString());
                            pos.X = curX; pos.Y = 364; pos.Z = -2;
                            boss3StageBlock[i].Create(ref pos, true);
                            // Level collision is switched off for each block after Create.
                            boss3StageBlock[i].CollideWithLevel = false;
                            boss3StageBlock[i].AttachModel("Content/LVL/GRP/Model/SM_platform_8x3");
                            _currentScreen.DrawableBatchList.Add(boss3StageBlock[i]);
                            // The large 8x3 model is raised 24 units. The small 5x3 model in the
                            // odd branch stays at a relative Y of 0.
                            boss3StageBlock[i].Model.RelativeY = 24;
                            // Both branches add 52, so spacing is the same whatever the size.
                            curX += 52;
                        }
                        else
                        {
                            boss3StageBlock[i] = new CarrionStageBlock(new Vector2(20, 12), "BossStageBlock" + i.ToString());
                            pos.X = curX; pos.Y = 388; pos.Z = -2;
                            boss3StageBlock[i].Create(ref pos, true);
                            boss3StageBlock[i].CollideWithLevel = false;
                            boss3StageBlock[i].AttachModel("Content/LVL/GRP/Model/SM_platform_5x3");
                            _currentScreen.DrawableBatchList.Add(boss3StageBlock[i]);
                            boss3StageBlock[i].Model.RelativeY = 0;
                            curX += 52;
                        }
                    }


                    // Turbine takes the number 1 and a name. After Create, both its Model and its
                    // Blade are added to ModelList, so both parts are drawn.
                    Turbine turbine = new Turbine(1, "turbine1");
                    pos.X = 148; pos.Y = 644; pos.Z = -2;
                    turbine.Create(ref pos, true);
                    _currentScreen.ModelList.Add(turbine.Model);
                    _currentScreen.ModelList.Add(turbine.Blade);


                    turbine = new Turbine(1, "turbine2");
                    pos.X = 716; pos.Y = 572; pos.Z = -2;
                    turbine.Create(ref pos, true);
                    _currentScreen.ModelList.Add(turbine.Model);
                    _currentScreen.ModelList.Add(turbine.Blade);

                    turbine = new Turbine(1, "turbine3");
                    pos.X = 1220; pos.Y = 300; pos.Z = -2;
                    turbine.Create(ref pos, true);
                    _currentScreen.ModelList.Add(turbine.Model);
                    _currentScreen.ModelList.Add(turbine.Blade);

                    // The box dropper gets a 200 by 300 size and a point (2604, 516) in its
                    // constructor, then pos is rewritten and Create is called at a different
                    // point, (2616, 288). Z is still -2 from the turbines.
                    rectSize.X = 200; rectSize.Y = 300;
                    pos.X = 2604; pos.Y = 516; 
                    BoxDropperArea bdrop = new BoxDropperArea(ref rectSize, ref pos, 5, "BoxDropper1");
                    pos.X = 2616; pos.Y = 288; 
                    bdrop.Create(ref pos, false);

                    // The second dropper uses the same point, (2508, 164), for both the
                    // constructor and Create.
                    rectSize.X = 300; rectSize.Y = 300;
                    pos.X = 2508; pos.Y = 164; 
                    bdrop = new BoxDropperArea(ref rectSize, ref pos, 5, "BoxDropper1");
                    pos.X = 2508; pos.Y = 164; 
                    bdrop.Create(ref pos, false);

                    //barrel drop

                    rectSize.X = 272; rectSize.Y = 40;
                    // Three barrel droppers share the creation point (2160, 224) but get
                    // constructor points at X 2334, 2188 and 1976, all at Y 268, with third
                    // arguments 2, 1.5 and 1.
                    pos.X = 2334; pos.Y = 268;
                    BarrelDropperArea barrelDropperArea = new BarrelDropperArea(ref rectSize, ref pos, 2, "BarrelDropper1");
                    pos.X = 2160; pos.Y = 224;
                    barrelDropperArea.Create(ref pos, false);

                    rectSize.X = 272; rectSize.Y = 40;
                    pos.X = 2188; pos.Y = 268;
                    barrelDropperArea = new BarrelDropperArea(ref rectSize, ref pos, 1.5f, "BarrelDropper2");
                    pos.X = 2160; pos.Y = 224;
                    barrelDropperArea.Create(ref pos, false);

                    rectSize.X = 272; rectSize.Y = 40;
                    pos.X = 1976; pos.Y = 268; 
                    barrelDropperArea = new BarrelDropperArea(ref rectSize, ref pos, 1, "BarrelDropper3");
                    pos.X = 2160; pos.Y = 224;
                    barrelDropperArea.Create(ref pos, false);
                    
                    // The fourth and fifth droppers are 132 by 48, with constructor points 112 to
                    // either side of their shared creation point X 3028.
                    rectSize.X = 132; rectSize.Y = 48;
                    pos.X = 2916; pos.Y = 604; 
                    barrelDropperArea = new BarrelDropperArea(ref rectSize, ref pos, 1, "BarrelDropper4");
                    pos.X = 3028; pos.Y = 560; 
                    barrelDropperArea.Create(ref pos, false);

                    rectSize.X = 132; rectSize.Y = 48;
                    pos.X = 3140; pos.Y = 604; 
                    barrelDropperArea = new BarrelDropperArea(ref rectSize, ref pos, 1, "BarrelDropper5");
                    pos.X = 3028; pos.Y = 560; 
                    barrelDropperArea.Create(ref pos, false);

                    //extra
                    rectSize.X = 16;
                    // destroyableObject is the local declared in case 1, reused here. Its value is
                    // assigned again here, since case 1's assignment never runs on this path.
                    rectSize.Y = 16;
                    destroyableObject = new GrenadeDestroyableObject(ref rectSize, "gas1");
                    pos.X = 1696; pos.Y = 152;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObject.Model.ScaleX = 1.3333f;
                    destroyableObject.Model.ScaleY = 1.3333f;
                    destroyableObject.Model.ScaleZ = 1.3333f;
                    destroyableObject.Model.RelativeY = -16;
                    destroyableObject.Model.RelativeRotationY = (float)(Math.PI / 2);

                    rectSize.X = 12;
                    rectSize.Y = 16;
                    // gas2 is 12 by 16, so its model keeps scale 1 in X and Z and is stretched
                    // only in Y, to 1.3333.
                    destroyableObject = new GrenadeDestroyableObject(ref rectSize, "gas2");
                    pos.X = 2700; pos.Y = 90;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObject.Model.ScaleX = 1;
                    destroyableObject.Model.ScaleY = 1.3333f;
                    destroyableObject.Model.ScaleZ = 1;
                    destroyableObject.Model.RelativeY = -16;
                    destroyableObject.Model.RelativeRotationY = (float)(Math.PI / 2);

                    rectSize.X = 12;
                    rectSize.Y = 8;
                    // Moveable objects named checker1 and checker2. checker1 shares X 2334 with
                    // the first barrel dropper's constructor point.
                    MoveableObject mvx = new MoveableObject(ref rectSize, "checker1");
                    pos.X = 2334; pos.Y = 176;
                    mvx.Create(ref pos, true);

                    rectSize.X = 8;
                    rectSize.Y = 8;
                    MoveableObject mvz = new MoveableObject(ref rectSize, "checker2");
                    pos.X = 1970; pos.Y = 192;
                    mvz.Create(ref pos, true);

                    // Player-only blockers registered with CollisionData. The first three sit at Y
                    // 264 and X 2334, 2188 and 1976, the same X values as the three barrel
                    // droppers' constructor points at Y 268. The last two are 4 by 12 blocks at
                    // (2516, 164) and (2700, 196).
                    AxisAlignedRectangle blocker = new AxisAlignedRectangle(12, 8);
                    blocker.Position = new Vector3(2334, 264, 0);
                    CollisionData.AddPlayerBlocker(blocker);
                    blocker = new AxisAlignedRectangle(12, 8);
                    blocker.Position = new Vector3(2188, 264, 0);
                    CollisionData.AddPlayerBlocker(blocker);
                    blocker = new AxisAlignedRectangle(12, 8);
                    blocker.Position = new Vector3(1976, 264, 0);
                    CollisionData.AddPlayerBlocker(blocker);
                    blocker = new AxisAlignedRectangle(4, 12);
                    blocker.Position = new Vector3(2516, 164, 0);
                    CollisionData.AddPlayerBlocker(blocker);
                    blocker = new AxisAlignedRectangle(4, 12);
                    blocker.Position = new Vector3(2700, 196, 0);
                    CollisionData.AddPlayerBlocker(blocker);

                    // Stage two adds ZytronCrawler clones and loads the Carrion and ZytronGunner
                    // types.
                    EnemyFactory.GetInstance().PreCloneEnemy("PodShocker", 6);
                    EnemyFactory.GetInstance().PreCloneEnemy("FlyingPod", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("Turret", 3);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronCrawler", 3);
                    EnemyFactory.GetInstance().LoadEnemy("Carrion");
                    EnemyFactory.GetInstance().LoadEnemy("ZytronGunner");

                    //dummy large mate 1
                    pos.X = 1200; pos.Y = 640; pos.Z = 0;
                    // The material object is not kept; Drop at pos is what places it. Three drops
                    // in this stage cover the Mechanical, Shard and Energy types.
                    new LargeMaterial(MaterialType.Mechanical).Drop(ref pos);

                    pos.X = 1200; pos.Y = 240; pos.Z = 0;
                    new LargeMaterial(MaterialType.Shard).Drop(ref pos);

                    pos.X = 2464; pos.Y = 208; pos.Z = 0;
                    new LargeMaterial(MaterialType.Energy).Drop(ref pos);

                    Vector3 zero = new Vector3(0f,0f,0f);
                    // GetPositionedSound is called once per spot, giving a separate sound for each
                    // position. Vector3 is a struct, so assigning pos copies it, and later writes
                    // to pos do not move sounds already added.
                    var sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 792;  pos.Y = 232;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 1224;  pos.Y = 208;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 1888;  pos.Y = 224;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 1888;  pos.Y = 122;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 2392;  pos.Y = 96;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 2704;  pos.Y = 96;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 2512;  pos.Y = 232;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 2696;  pos.Y = 320;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    // A machines sound and a flame sound share (2696, 320), so both play from one
                    // point.
                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 2696;  pos.Y = 320;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 3176;  pos.Y = 416;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 3350; pos.Y = 416;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 3550; pos.Y = 416;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("flame");
                    pos.X = 3784; pos.Y = 416;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    // Five optional data cubes, keyed by ids 6, 7, 10, 8 and 9. Each is dropped
                    // only if the id is missing from AcquiredData.
                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(6))
                    {
                        pos.X = 428; pos.Y = 598; pos.Z = 0;
                        new DataCube(UI.DataCubeType.PodShocker, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(7))
                    {
                        pos.X = 1316; pos.Y = 308; pos.Z = 0;
                        new DataCube(UI.DataCubeType.FlyingPod, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(10))
                    {
                        pos.X = 2780; pos.Y = 216; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Goliath, true).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(8))
                    {
                        pos.X = 1748; pos.Y = 100; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Turret, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(9))
                    {
                        // Dropped at (766, 266), 16 units above the small box boxSP.
                        pos.X = 766; pos.Y =266; pos.Z = 0;
                        var cube = new DataCube(UI.DataCubeType.ZytronWalker, true);
                        // This cube has CollideWithLevel set to true before Drop. It is the one
                        // cube in this file configured that way.
                        cube.CollideWithLevel = true;
                        cube.Drop(ref pos);
                    }

                    // Timed-emit particles take a third argument, 1 here, which the once-emit load
                    // in stage one does not.
                    TimedEmitParticlePool.Instance.LoadParticle("cube_intro",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emittercube_intro(), 1);
                    
                    break;
                // OUTER ZYTRON
                case 3:
                    // Stage three assigns the shared size vectors and pos/vel again, because this
                    // path does not run through the earlier cases' assignments.
                    blockSize = new Vector2(4, 12);
                    blockMid = new Vector2(8, 8);
                    blockLarge = new Vector2(12, 12);
                    pos = Vector3.Zero;
                    vel = Vector3.Zero;

                    // Loads the LV3 cutscene scene through its generated asset class under the
                    // PlayScreen name and adds its sprites to the screen's sprite list. Only the
                    // sprites are taken from it.
                    Scene outerZscene = (new X10.Trashman.AssetLoader.Content.SCN.CSN.SceneLV3_cutscene()).GetScene("PlayScreen");
                    _currentScreen.SpriteList.AddRange(outerZscene.Sprites);

                    // A 12 by 11.5 energy blocker centred at (1876, 652.5). Unlike stage one, this
                    // one is held in a local.
                    var energyBlockX = new EnergyBlocker(new Vector3(1876, 652.5f, 0), new Vector2(12, 11.5f));

                    // Stage three goes back to the junkyard gate model and the 4 by 12 blockSize.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door1");
                    pos.X = 44; pos.Y = 596; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door2");
                    pos.X = 164; pos.Y = 596;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door3");
                    pos.X = 284; pos.Y = 596;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door5");
                    pos.X = 948; pos.Y = 340; pos.Z = 0;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door6");
                    pos.X = 1196; pos.Y = 340;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door7");
                    pos.X = 1284; pos.Y = 340;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door8");
                    pos.X = 1436; pos.Y = 148;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door9");
                    pos.X = 1556; pos.Y = 148;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // door10 and door11 open toward Direction.Left and sit at Y 532, between the
                    // two door rows.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Left, 40, 50, "door10");
                    pos.X = 1076; pos.Y = 532;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Left, 40, 50, "door11");
                    pos.X = 988; pos.Y = 532;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // leviathanDoor uses 32 instead of 50 as its last number. It sits at (1092,
                    // 836), above door12 at (1076, 724).
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 32, "leviathanDoor");
                    pos.X = 1092; pos.Y = 836;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door12");
                    pos.X = 1076; pos.Y = 724;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door13");
                    pos.X = 1228; pos.Y = 724;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door14");
                    pos.X = 1700; pos.Y = 724;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // door15 is the one door in this stage built with the flag false.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, false, Direction.Right, 40, 50, "door15");
                    pos.X = 1820; pos.Y = 724;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door17");
                    pos.X = 1844; pos.Y = 548;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door18");
                    pos.X = 2148; pos.Y = 548;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door19");
                    pos.X = 2268; pos.Y = 548;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door20");
                    pos.X = 2388; pos.Y = 548;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door21");
                    pos.X = 2636; pos.Y = 340;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Left, 40, 50, "door22");
                    pos.X = 2692; pos.Y = 180;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Left, 40, 50, "door23");
                    pos.X = 1988; pos.Y = 116;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Left, 40, 50, "door24");
                    pos.X = 1772; pos.Y = 116;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = false;
                    // CloseRange is set to 32 on door24 alone, between Activate and model
                    // attachment.
                    blastDoor.CloseRange = 32;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));


                    //platform background
                    AxisAlignedRectangle region = new AxisAlignedRectangle();
                    // Half-extents 184 and 240 around (640, 480), covering X 456 to 824 and Y 240
                    // to 720. The three continuous platforms below share this region.
                    region.ScaleX = 184;
                    region.ScaleY = 240;
                    region.X = 640;
                    region.Y = 480;
                    // Platforms cfpA, cfpB and cfpC are 40 apart in X at 664, 704 and 744. A runs
                    // from 648 down to 280, B from 288 up to 664, and C from 680 down to 296, so
                    // neighbours move in opposite directions.
                    pos.X = 664; pos.Y = 648; pos.Z = -2;
                    vel.X = 664; vel.Y = 280; vel.Z = -2;
                    ContinuousFloatingPlatform platform0 = new ContinuousFloatingPlatform(ref pos, ref vel, 
                        2, region, "cfpA");

                    pos.X = 704; pos.Y = 288; pos.Z = -2;
                    vel.X = 704; vel.Y = 664; vel.Z = -2;
                    ContinuousFloatingPlatform platform1 = new ContinuousFloatingPlatform(ref pos, ref vel,
                        2, region, "cfpB");

                    pos.X = 744; pos.Y = 680; pos.Z = -2;
                    vel.X = 744; vel.Y = 296; vel.Z = -2;
                    ContinuousFloatingPlatform platform2 = new ContinuousFloatingPlatform(ref pos, ref vel,
                        2, region, "cfpC");

                    rectSize.X = 32; rectSize.Y = 4;
                    // A 32 by 4 FloatingPlatform, named lfp1 like stage one's platform.
                    // ActivateRadius 20 is set after Create.
                    FloatingPlatform platformY = new FloatingPlatform(ref rectSize, "lfp1");
                    pos.X = 1600; pos.Y = 132; pos.Z = -2;
                    platformY.Create(ref pos, true);
                    platformY.ActivateRadius = 20;
                    pos.X = 1600; pos.Y = 132; pos.Z = -2;
                    // A vertical span of 384 units, from 132 up to 516, at Z -2, with all three
                    // flags false.
                    vel.X = 1600; vel.Y = 516; vel.Z = -2;
                    platformY.SetMoveDirection(ref pos, ref vel, 30, false, false, false);
                    // This platform and the final-stage core lift both have PlaySoundOnStart set
                    // to true.
                    platformY.PlaySoundOnStart = true;
                    _currentScreen.ModelList.Add(platformY.AttachModel("Content/LVL/GRP/Model/LV3_elevator_8"));
                    platformY.Model.RelativeY = 4;

                    rectSize.X = 16; rectSize.Y = 4;
                    // Eighteen pod platforms. Unlike other objects in this file, each gets its
                    // model, batch entry and RelativeY before Create, and is created at its
                    // position only afterwards.
                    CarrionStageBlock[] boss4StageBlock = new CarrionStageBlock[18];
                    for (int i = 0; i < 18; i++)
                    {
                        boss4StageBlock[i] = new CarrionStageBlock(ref rectSize, "pod" + i);
                        boss4StageBlock[i].AttachModel("Content/LVL/GRP/Model/plant_platform");
                        _currentScreen.DrawableBatchList.Add(boss4StageBlock[i]);
                        // The plant model sits 15 units below each pod's position.
                        boss4StageBlock[i].Model.RelativeY = -15;
                    }
                    // The pods zigzag between X 896 and 960 while climbing from Y 460 to 860. Each
                    // call writes all three fields of pos.
                    pos.X = 952; pos.Y = 460; pos.Z = -2; boss4StageBlock[0].Create(ref pos,true);
                    pos.X = 928; pos.Y = 492; pos.Z = -2; boss4StageBlock[1].Create(ref pos,true);
                    pos.X = 896; pos.Y = 524; pos.Z = -2; boss4StageBlock[2].Create(ref pos,true);
                    pos.X = 960; pos.Y = 548; pos.Z = -2; boss4StageBlock[3].Create(ref pos,true);
                    pos.X = 896; pos.Y = 564; pos.Z = -2; boss4StageBlock[4].Create(ref pos,true);
                    pos.X = 936; pos.Y = 580; pos.Z = -2; boss4StageBlock[5].Create(ref pos,true);
                    pos.X = 896; pos.Y = 604; pos.Z = -2; boss4StageBlock[6].Create(ref pos,true);
                    pos.X = 960; pos.Y = 620; pos.Z = -2; boss4StageBlock[7].Create(ref pos,true);
                    pos.X = 928; pos.Y = 652; pos.Z = -2; boss4StageBlock[8].Create(ref pos,true);
                    pos.X = 896; pos.Y = 684; pos.Z = -2; boss4StageBlock[9].Create(ref pos,true);
                    pos.X = 960; pos.Y = 684; pos.Z = -2; boss4StageBlock[10].Create(ref pos,true);
                    pos.X = 944; pos.Y = 716; pos.Z = -2; boss4StageBlock[11].Create(ref pos,true);
                    pos.X = 912; pos.Y = 740; pos.Z = -2; boss4StageBlock[12].Create(ref pos,true);
                    pos.X = 960; pos.Y = 764; pos.Z = -2; boss4StageBlock[13].Create(ref pos,true);
                    pos.X = 896; pos.Y = 796; pos.Z = -2; boss4StageBlock[14].Create(ref pos,true);
                    pos.X = 936; pos.Y = 820; pos.Z = -2; boss4StageBlock[15].Create(ref pos,true);
                    pos.X = 960; pos.Y = 836; pos.Z = -2; boss4StageBlock[16].Create(ref pos,true);
                    pos.X = 896; pos.Y = 860; pos.Z = -2; boss4StageBlock[17].Create(ref pos,true);

                    rectSize.X = 16; rectSize.Y = 4;
                    // Two mid-boss floor pods 32 apart at Y 788, built in the same
                    // attach-then-create order as the pods above.
                    CarrionStageBlock boss4StageBlux = new CarrionStageBlock(ref rectSize, "midBossFloor1");
                    boss4StageBlux.AttachModel("Content/LVL/GRP/Model/plant_platform");
                    _currentScreen.DrawableBatchList.Add(boss4StageBlux);
                    boss4StageBlux.Model.RelativeY = -15;
                    pos.X = 1168; pos.Y = 788; pos.Z = -2;
                    boss4StageBlux.Create(ref pos, true);


                    rectSize.X = 16; rectSize.Y = 4;
                    boss4StageBlux = new CarrionStageBlock(ref rectSize, "midBossFloor2");
                    boss4StageBlux.AttachModel("Content/LVL/GRP/Model/plant_platform");
                    _currentScreen.DrawableBatchList.Add(boss4StageBlux);
                    boss4StageBlux.Model.RelativeY = -15;
                    pos.X = 1200; pos.Y = 788; pos.Z = -2;
                    boss4StageBlux.Create(ref pos, true);

                    // rewardA1 is a 12 by 12 RewardBox beside the breakable boxA1.
                    rewardBox = new RewardBox(ref blockLarge, "rewardA1");
                    pos.X = 476; pos.Y = 340; pos.Z = -2; rewardBox.Create(ref pos, 40, true);
                    rewardBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(rewardBox);

                    BreakableObject normalBox = new BreakableObject(ref blockMid, "boxA1");
                    pos.X = 496; pos.Y = 336; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockMid, "boxA3");
                    pos.X = 816; pos.Y = 352; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxA4");
                    pos.X = 836; pos.Y = 340; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockMid, "boxA5");
                    pos.X = 928; pos.Y = 368; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockMid, "boxB1");
                    pos.X = 1336; pos.Y = 744; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxB2");
                    pos.X = 1460; pos.Y = 724; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockMid, "boxB3");
                    pos.X = 1448; pos.Y = 744; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxB4");
                    pos.X = 1556; pos.Y = 724; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxB5");
                    pos.X = 1580; pos.Y = 748; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxB6");
                    pos.X = 1652; pos.Y = 724; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    RewardBox rewardBox0C = new RewardBox(ref blockMid, "boxC1");
                    pos.X = 1536; pos.Y = 616; pos.Z = -2; rewardBox0C.Create(ref pos, 40, true);
                    rewardBox0C.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(rewardBox0C);

                    RewardBox rewardBox0D = new RewardBox(ref blockLarge, "boxD2");
                    pos.X = 2612; pos.Y = 436; pos.Z = -2; rewardBox0D.Create(ref pos, 40, true);
                    rewardBox0D.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(rewardBox0D);


                    //barrel
                    barrel = new Barrel(ref blockMid, "boxE1");
                    pos.X = 2888; pos.Y = 176; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    // RewardBoxExtra is created, modelled and batched like the other boxes.
                    RewardBoxExtra bigRewardBox = new RewardBoxExtra(ref blockLarge, "boxE2");
                    pos.X = 2908; pos.Y = 180; pos.Z = -2; bigRewardBox.Create(ref pos, 40, true);
                    bigRewardBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(bigRewardBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxF1");
                    pos.X = 2380; pos.Y = 116; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "boxF2");
                    pos.X = 2300; pos.Y = 100; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockMid, "boxF3");
                    pos.X = 2280; pos.Y = 104; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    // A grid of three columns at X 1748, 1772 and 1796, rising from Y 548 to 668
                    // in steps of 24, mixes explosive boxes, breakable boxes and one ModelObject.
                    barrel = new Barrel(ref blockLarge, "box1");
                    pos.X = 1412; pos.Y = 364; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    barrel = new Barrel(ref blockLarge, "box2");
                    pos.X = 1412; pos.Y = 388; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    normalBox = new BreakableObject(ref blockLarge, "box3");
                    pos.X = 1412; pos.Y = 412; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "box4");
                    pos.X = 1772; pos.Y = 548; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    barrel = new Barrel(ref blockLarge, "box5");
                    pos.X = 1796; pos.Y = 548; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    normalBox = new BreakableObject(ref blockLarge, "box6");
                    pos.X = 1748; pos.Y = 572; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "box7");
                    pos.X = 1772; pos.Y = 572; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "box8");
                    pos.X = 1796; pos.Y = 572; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    barrel = new Barrel(ref blockLarge, "box9");
                    pos.X = 1748; pos.Y = 596; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    // ModelObject box10 goes to ModelList, not DrawableBatchList. Its model is
                    // scaled 1.5 in X and Y and 0.75 in Z, and lowered 12 units.
                    ModelObject smallBoxY = new ModelObject(ref blockLarge, "box10");
                    pos.X = 1772; pos.Y = 596; pos.Z = -2; smallBoxY.Create(ref pos, true);
                    smallBoxY.CollideWithLevel = true;
                    _currentScreen.ModelList.Add(smallBoxY.AttachModel("Content/LVL/GRP/Model/SM_box_small"));
                    smallBoxY.Model.ScaleX = 1.5f; smallBoxY.Model.ScaleY = 1.5f; smallBoxY.Model.ScaleZ = 0.75f;
                    smallBoxY.Model.RelativeY = -12;

                    barrel = new Barrel(ref blockLarge, "box11");
                    pos.X = 1796; pos.Y = 596; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    normalBox = new BreakableObject(ref blockLarge, "box12");
                    pos.X = 1748; pos.Y = 620; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    barrel = new Barrel(ref blockLarge, "box13");
                    pos.X = 1772; pos.Y = 620; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    normalBox = new BreakableObject(ref blockLarge, "box14");
                    pos.X = 1796; pos.Y = 620; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    barrel = new Barrel(ref blockLarge, "box15");
                    pos.X = 1748; pos.Y = 644; pos.Z = -2; barrel.Create(ref pos, 40, true);
                    barrel.AttachModel("Content/LVL/GRP/Model/SM_explosive_box");
                    _currentScreen.DrawableBatchList.Add(barrel);

                    normalBox = new BreakableObject(ref blockLarge, "box16");
                    pos.X = 1772; pos.Y = 644; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new BreakableObject(ref blockLarge, "box17");
                    pos.X = 1748; pos.Y = 668; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    region = new AxisAlignedRectangle();
                    // A wide region with half-extents 1952 by 160 around (192, 56), covering X
                    // -1760 to 2144 and Y -104 to 216.
                    region.ScaleX = 1952;
                    region.ScaleY = 160;
                    region.X = 192;
                    region.Y = 56;
                    // Each background platform takes a start and end point at Z -32, a float, two
                    // integers, the region and a name. bcfpA and bcfpC run from Y 32 to 264 and
                    // bcfpB the other way.
                    BackgroundContinuousFloatingPlatform backgroundContinuousFloatingPlatform = new BackgroundContinuousFloatingPlatform(new Vector3(1832, 32, -32), new Vector3(1832, 264, -32),
                        1.2f, 3, 32, region, "bcfpA");
                    backgroundContinuousFloatingPlatform = new BackgroundContinuousFloatingPlatform(new Vector3(1880, 264, -32), new Vector3(1880, 32, -32),
                        2.6f, 2, 24, region, "bcfpB");
                    // bcfpC is constructed without assignment, so the local still refers to bcfpB
                    // afterwards.
                    new BackgroundContinuousFloatingPlatform(new Vector3(1928, 32, -32), new Vector3(1928, 264, -32),
                        1.2f, 3, 32, region, "bcfpC");

                    // Sentinel.BackgroundPlatform receives bcfpB, the value the local holds at
                    // this point. The assignment goes through the Sentinel type rather than an
                    // instance, so any Sentinel code that reads it after loading sees this
                    // platform.
                    Sentinel.BackgroundPlatform = backgroundContinuousFloatingPlatform;

                    //big reward area
                    normalBox = new RewardBoxExtra(ref blockMid, "boxEx1");
                    pos.X = 2824; pos.Y = 344; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new RewardBoxExtra(ref blockMid, "boxEx2");
                    pos.X = 2824; pos.Y = 240; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    //small reward area

                    normalBox = new RewardBox(ref blockMid, "boxR1");
                    pos.X = 2712; pos.Y = 216; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    normalBox = new RewardBox(ref blockMid, "boxR2");
                    pos.X = 2752; pos.Y = 264; pos.Z = -2; normalBox.Create(ref pos, 40, true);
                    normalBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(normalBox);

                    // The array has ten slots, and the loop fills slots 0 to 3. Their Model and
                    // Blade are added to ModelList before Create, and each turbine is created at
                    // its own point afterwards.
                    Turbine[] turbinex = new Turbine[10];
                    for (int i = 0; i < 4; i++ )
                    {
                        // Names run turbine1 to turbine4 from i + 1.
                        turbinex[i] = new Turbine(1, "turbine" + (i+1));
                        _currentScreen.ModelList.Add(turbinex[i].Model);
                        _currentScreen.ModelList.Add(turbinex[i].Blade);
                    }

                    pos.X = 2796; pos.Y = 364; pos.Z = -2;
                    turbinex[0].Create(ref pos, true);
                    pos.X = 2804; pos.Y = 276; pos.Z = -2;
                    turbinex[1].Create(ref pos, true);
                    pos.X = 2788; pos.Y = 244; pos.Z = -2;
                    turbinex[2].Create(ref pos, true);
                    pos.X = 2724; pos.Y = 236; pos.Z = -2;
                    turbinex[3].Create(ref pos, true);

                    rectSize.X = 16; rectSize.Y = 24;
                    // A 16 by 24 regeneration area named regen1, like stage two's, at (1224, 148).
                    RegenerateArea regenX = new RegenerateArea(ref rectSize, "regen1");
                    pos.X = 1224; pos.Y = 148; pos.Z = 0;
                    regenX.Create(ref pos, true);

                     // Two more turbines, named turbineA and turbineB, placed with the usual
                     // Create-then-add order.
                     Turbine rotation = new Turbine(1, "turbineA");
                    pos.X = 540; pos.Y = 348; pos.Z = -2;
                    rotation.Create(ref pos, true);
                    _currentScreen.ModelList.Add(rotation.Model);
                    _currentScreen.ModelList.Add(rotation.Blade);

                    rotation = new Turbine(1, "turbineB");
                    pos.X = 1164; pos.Y = 140; pos.Z = -2;
                    rotation.Create(ref pos, true);
                    _currentScreen.ModelList.Add(rotation.Model);
                    _currentScreen.ModelList.Add(rotation.Blade);

                    //extra
                    rectSize.X = 12;
                    rectSize.Y = 12;
                    // gas2, gas3 and gas6 are 12 by 12 with an unscaled model lowered 12. gas4 is
                    // 16 by 16 with its model scaled 1.3333 in X and Y and 1 in Z, lowered 16.
                    GrenadeDestroyableObject destroyableObjectX = new GrenadeDestroyableObject(ref rectSize, "gas2");
                    pos.X = 2488; pos.Y = 116; pos.Z = 0;
                    destroyableObjectX.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObjectX.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObjectX.Model.RelativeY = -12;

                    rectSize.X = 12;
                    rectSize.Y = 12;
                    destroyableObjectX = new GrenadeDestroyableObject(ref rectSize, "gas3");
                    pos.X = 2384; pos.Y = 340; pos.Z = 0;
                    destroyableObjectX.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObjectX.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObjectX.Model.RelativeY = -12;

                    rectSize.X = 16;
                    rectSize.Y = 16;
                    destroyableObjectX = new GrenadeDestroyableObject(ref rectSize, "gas4");
                    pos.X = 2800; pos.Y = 184; pos.Z = 0;
                    destroyableObjectX.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObjectX.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObjectX.Model.ScaleX = 1.3333f;
                    destroyableObjectX.Model.ScaleY = 1.3333f;
                    destroyableObjectX.Model.ScaleZ = 1f;
                    destroyableObjectX.Model.RelativeY = -16;

                    rectSize.X = 12;
                    rectSize.Y = 12;
                    destroyableObjectX = new GrenadeDestroyableObject(ref rectSize, "gas6");
                    pos.X = 2820; pos.Y = 308; pos.Z = 0;
                    destroyableObjectX.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObjectX.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObjectX.Model.RelativeY = -12;

                    //armor_upgrade
                    if (GameSetting.CurrentProfile.ArmorLevel == 1)
                    {
                        ProcessManager.AddProcess(ArmorUpgradeCapsule.Instance);
                    }

                    EnemyFactory.GetInstance().PreCloneEnemy("PodShocker", 2);
                    EnemyFactory.GetInstance().PreCloneEnemy("FlyingPod", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("Turret", 3);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronCrawler", 2);
                    EnemyFactory.GetInstance().PreCloneEnemy("PodShooter", 2);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronWalker", 3);
                    // Bomber gets 24 clones here, the largest count preloaded in this file.
                    EnemyFactory.GetInstance().PreCloneEnemy("Bomber", 24);
                    EnemyFactory.GetInstance().LoadEnemy("哨兵\0\0\0\0\0\0");
                    EnemyFactory.GetInstance().LoadEnemy("Leviathan");

                    //core big mate 1
                    pos.X = 816; pos.Y = 560; pos.Z = 0;
                    // Four material drops in this stage: Mechanical, Energy, Shard, then a second
                    // Energy.
                    new LargeMaterial(MaterialType.Mechanical).Drop(ref pos);

                    //core small mate 
                    pos.X = 1464; pos.Y = 436; pos.Z = 0;
                    new LargeMaterial(MaterialType.Energy).Drop(ref pos);

                    pos.X = 896; pos.Y = 612; pos.Z = 0;
                    new LargeMaterial(MaterialType.Shard).Drop(ref pos);
                    

                    pos.X = 2408; pos.Y = 576; pos.Z = 0;
                    new LargeMaterial(MaterialType.Energy).Drop(ref pos);

                    zero = new Vector3(0f,0f,0f);
                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 776;  pos.Y = 528;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 608;  pos.Y = 384;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    // Six waterfall sounds form two columns, at X 1424 and X 1296, each at Y 480,
                    // 304 and 120.
                    sound = AudioManager.GetPositionedSound("waterfall");
                    pos.X = 1424;  pos.Y = 480;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("waterfall");
                    pos.X = 1424;  pos.Y = 304;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("waterfall");
                    pos.X = 1424;  pos.Y = 120;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("waterfall");
                    pos.X = 1296;  pos.Y = 480;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("waterfall");
                    pos.X = 1296;  pos.Y = 304;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("waterfall");
                    pos.X = 1296;  pos.Y = 120;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 2840;  pos.Y = 288;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("machines");
                    pos.X = 1880;  pos.Y = 176;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);


                    // Cubes keyed by ids 11, 12, 15, 14 and 13, each dropped only if its id is
                    // missing from AcquiredData.
                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(11))
                    {
                        pos.X = 472; pos.Y = 368; pos.Z = 0;
                        new DataCube(UI.DataCubeType.ZytronCrawler, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(12))
                    {
                        pos.X = 2252; pos.Y = 340; pos.Z = 0;
                        new DataCube(UI.DataCubeType.ZytronTrooper, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(15))
                    {
                        pos.X = 1092; pos.Y = 396; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Bomber, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(14))
                    {
                        pos.X = 1108; pos.Y = 256; pos.Z = 0;
                        new DataCube(UI.DataCubeType.ZytronWalkerLA, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(13))
                    {
                        // The Carrion cube is dropped at (896, 868), 8 units above the last pod at
                        // (896, 860).
                        pos.X = 896; pos.Y = 868; pos.Z = 0;
                        var cube = new DataCube(UI.DataCubeType.Carrion, true);
                        cube.Drop(ref pos);
                    }

                    break;
                // GODS SPIRE
                case 4:
                    // Stage four needs the door size and the large box size, so only those two are
                    // assigned again here; blockMid is not used in this case.
                    blockSize = new Vector2(4, 12);
                    blockLarge = new Vector2(12, 12);
                    pos = Vector3.Zero;
                    vel = Vector3.Zero;

                    // Same pattern as stage three: the LV4 cutscene scene's sprites are added to
                    // the screen.
                    Scene zc4Scene = (new X10.Trashman.AssetLoader.Content.SCN.CSN.SceneLV4_cutscene()).GetScene("PlayScreen");
                    _currentScreen.SpriteList.AddRange(zc4Scene.Sprites);

                    // ZAxisBlastDoor takes no first Direction. door1 uses 128 as its last number,
                    // the others 50. Each door's panel model is lowered 12 units after attachment.
                    ZAxisBlastDoor ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 128, "door1");
                    pos.X = 76; pos.Y = 428; pos.Z = 0;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, false, Direction.Right, 40, 50, "door2");
                    pos.X = 196; pos.Y = 428;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, false, Direction.Right, 40, 50, "door3");
                    pos.X = 380; pos.Y = 508;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door4");
                    pos.X = 660; pos.Y = 508;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    // door5 is created with Activate false. door12 and door14 are the other
                    // ZAxisBlastDoor instances set this way.
                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door5");
                    pos.X = 812; pos.Y = 508;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = false;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, false, Direction.Right, 40, 50, "door6");
                    pos.X = 964; pos.Y = 732;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door7");
                    pos.X = 1276; pos.Y = 724;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, false, Direction.Right, 40, 50, "door8");
                    pos.X = 1812; pos.Y = 724;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, false, Direction.Right, 40, 50, "door9");
                    pos.X = 2436; pos.Y = 636;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    // door10 is an ordinary BlastDoor with the junkyard gate model, among the
                    // Z-axis doors of this stage.
                    blastDoor = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door10");
                    pos.X = 2620; pos.Y = 540;
                    blastDoor.Create(ref pos, true);
                    blastDoor.Activate = true;
                    _currentScreen.ModelList.Add(blastDoor.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    //bigDoorExit
                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door11");
                    // door11 to door14 form a row at Y 60, with Activate alternating true, false,
                    // true, false.
                    pos.X = 1620; pos.Y = 60;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door12");
                    pos.X = 1964; pos.Y = 60;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = false;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door13");
                    pos.X = 2436; pos.Y = 60;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = true;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    ZZZblastDoor = new ZAxisBlastDoor(ref blockSize, true, Direction.Right, 40, 50, "door14");
                    pos.X = 2652; pos.Y = 60;
                    ZZZblastDoor.Create(ref pos, true);
                    ZZZblastDoor.Activate = false;
                    _currentScreen.ModelList.Add(ZZZblastDoor.AttachModel("Content/LVL/GRP/Model/LV4_gate_panel"));
                    ZZZblastDoor.Model.RelativeY = -12;

                    // blockSize is reused as an electric surge size, 64 by 4. All door
                    // constructions in this case come before this line.
                    blockSize = new Vector2(64, 4);
                    // The three surges use the number 50 and are created with false.
                    surge = new ElectricSurge(ref blockSize, 50, "surge1");
                    pos.X = 736; pos.Y = 468; pos.Z = 0;
                    surge.Create(ref pos, false);

                    blockSize = new Vector2(128, 4);
                    surge = new ElectricSurge(ref blockSize, 50, "surge2");
                    pos.X = 1136; pos.Y = 660; pos.Z = 0;
                    surge.Create(ref pos, false);

                    blockSize = new Vector2(128, 4);
                    surge = new ElectricSurge(ref blockSize, 50, "surge3");
                    pos.X = 2296; pos.Y = 588; pos.Z = 0;
                    surge.Create(ref pos, false);

                    // A 16 by 4 size for the moving platforms in this stage.
                    Vector2 blockSizeZ = new Vector2(16, 4);
                    FloatingPlatform movingPlatform = new FloatingPlatform(ref blockSizeZ, "FP1");
                    pos.X = 1024; pos.Y = 700; pos.Z = -2;
                    // FP1 to FP3 are created with false and then registered with
                    // CollisionData.AddMoveableObject by hand. FP4 and FP5 are created with true
                    // and are not registered here.
                    movingPlatform.Create(ref pos, false);
                    CollisionData.AddMoveableObject(movingPlatform);
                    pos.X = 1024; pos.Y = 700; pos.Z = -2;
                    vel.X = 1120; vel.Y = 700; vel.Z = -2;
                    // Horizontal travel from X 1024 to 1120, 96 units, with the first flag true.
                    // ActivateRadius 20 is set after SetMoveDirection.
                    movingPlatform.SetMoveDirection(ref pos, ref vel, 28, true, false, false);
                    movingPlatform.ActivateRadius = 20;
                    _currentScreen.ModelList.Add(movingPlatform.AttachModel("Content/LVL/GRP/Model/LV4_4x4platform"));


                    movingPlatform = new FloatingPlatform(ref blockSizeZ, "FP2");
                    pos.X = 1152; pos.Y = 676; pos.Z = -2;
                    movingPlatform.Create(ref pos, false);
                    CollisionData.AddMoveableObject(movingPlatform);
                    pos.X = 1152; pos.Y = 676; pos.Z = -2;
                    vel.X = 1240; vel.Y = 676; vel.Z = -2;
                    movingPlatform.SetMoveDirection(ref pos, ref vel, 30, true, false, false);
                    movingPlatform.ActivateRadius = 40;
                    _currentScreen.ModelList.Add(movingPlatform.AttachModel("Content/LVL/GRP/Model/LV4_4x4platform"));


                    movingPlatform = new FloatingPlatform(ref blockSizeZ, "FP3");
                    pos.X = 2240; pos.Y = 596; pos.Z = -2;
                    movingPlatform.Create(ref pos, false);
                    CollisionData.AddMoveableObject(movingPlatform);
                    pos.X = 2240; pos.Y = 596; pos.Z = -2;
                    vel.X = 2320; vel.Y = 596; vel.Z = -2;
                    // FP3 and FP4 pass an extra 0.5 to SetMoveDirection and have the first two
                    // flags true.
                    movingPlatform.SetMoveDirection(ref pos, ref vel, 30, true,true, false, 0.5f);
                    _currentScreen.ModelList.Add(movingPlatform.AttachModel("Content/LVL/GRP/Model/LV4_4x4platform"));


                    movingPlatform = new FloatingPlatform(ref blockSizeZ, "FP4");
                    pos.X = 2384; pos.Y = 596; pos.Z = -2;
                    movingPlatform.Create(ref pos, true);
                    pos.X = 2384; pos.Y = 596; pos.Z = -2;
                    // FP4 moves vertically 32 units, from 596 to 628.
                    vel.X = 2384; vel.Y = 628; vel.Z = -2;
                    movingPlatform.SetMoveDirection(ref pos, ref vel, 18, true, true, false, 0.5f);
                    _currentScreen.ModelList.Add(movingPlatform.AttachModel("Content/LVL/GRP/Model/LV4_4x4platform"));

                    movingPlatform = new FloatingPlatform(ref blockSizeZ, "FP5");
                    // FP5 is created at Z 0, but its start point is written with Z -2. It travels
                    // down 384 units, from 428 to 44.
                    pos.X = 1560; pos.Y = 428; pos.Z = 0;
                    movingPlatform.Create(ref pos, true);
                    pos.X = 1560; pos.Y = 428; pos.Z = -2;
                    vel.X = 1560; vel.Y = 44; vel.Z = -2;
                    movingPlatform.SetMoveDirection(ref pos, ref vel, 30, false, false, false);
                    _currentScreen.ModelList.Add(movingPlatform.AttachModel("Content/LVL/GRP/Model/LV4_4x4platform"));

                    // These boxes use the LV1 destroyable model and sit at Z 0, not -2.
                    BreakableObject box2 = new BreakableObject(ref blockLarge, "box2");
                    pos.X = 2956; pos.Y = 332; pos.Z = 0;
                    box2.Create(ref pos, 40, true);
                    box2.AttachModel("Content/LVL/GRP/Model/SM_LV1_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(box2);

                    BreakableObject box3 = new BreakableObject(ref blockLarge, "box3");
                    pos.X = 2980; pos.Y = 364; pos.Z = 0;
                    box3.Create(ref pos, 40, true);
                    box3.AttachModel("Content/LVL/GRP/Model/SM_LV1_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(box3);

                    // box0 is the stage-two local reused here; it gets a new object named box4.
                    box0 = new BreakableObject(ref blockLarge, "box4");
                    pos.X = 2868; pos.Y = 332; pos.Z = 0;
                    box0.Create(ref pos, 40, true);
                    box0.AttachModel("Content/LVL/GRP/Model/SM_LV1_box_destroyable");
                    _currentScreen.DrawableBatchList.Add(box0);

                    // blockSize becomes the 656 by 56 wind zone size. vel here is the small vector
                    // (15, 0, 0), not a point as in the platform calls.
                    blockSize = new Vector2(656, 56);
                    vel = new Vector3(15, 0, 0);
                    WindyZone windyZone = new WindyZone(ref blockSize, ref vel, "windy1");
                    pos.X = 2108; pos.Y = 376; pos.Z = 0;
                    windyZone.Create(ref pos, false);


                    turbine = new Turbine(1, "turbine1");
                    pos.X = 2868; pos.Y = 484; pos.Z = -2;
                    turbine.Create(ref pos, true);
                    _currentScreen.ModelList.Add(turbine.Model);
                    _currentScreen.ModelList.Add(turbine.Blade);

                    blockSize = new Vector2(12, 12);
                    destroyableObject =new GrenadeDestroyableObject(ref blockSize, "gas1");
                    pos.X = 2156; pos.Y = 612; pos.Z = 0;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObject.Model.RelativeY = -12;

                    blockSize = new Vector2(16, 16);
                    destroyableObject = new GrenadeDestroyableObject(ref blockSize, "gas2");
                    pos.X = 2464; pos.Y = 592; pos.Z = 0;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObject.Model.ScaleX = 1.5F;
                    destroyableObject.Model.ScaleY = 1.5F;
                    destroyableObject.Model.ScaleZ = 1.5F;
                    destroyableObject.Model.RelativeY = -16;

                    blockSize = new Vector2(16, 16);
                    destroyableObject = new GrenadeDestroyableObject(ref blockSize, "gas3");
                    pos.X = 2936; pos.Y = 392; pos.Z = 0;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObject.Model.ScaleX = 1.5F;
                    destroyableObject.Model.ScaleY = 1.5F;
                    destroyableObject.Model.ScaleZ = 1.5F;
                    destroyableObject.Model.RelativeY = -16;

                    //lightning
                    blockSize = new Vector2(80, 104);
                    // Lightning areas lt1 to lt3 share an 80 by 104 size; lt1 is placed at Z 14.
                    // lt4 below is 108 by 40. All are created with false.
                    LightningBoltArea lightningArea = new LightningBoltArea(ref blockSize, "lt1");
                    pos.X = 2792; pos.Y = 424; pos.Z = 14;
                    lightningArea.Create(ref pos, false);

                    lightningArea = new LightningBoltArea(ref blockSize, "lt2");
                    pos.X = 2376; pos.Y = 416; pos.Z = 0;
                    lightningArea.Create(ref pos, false);

                    lightningArea = new LightningBoltArea(ref blockSize, "lt3");
                    pos.X = 1896; pos.Y = 416; pos.Z = 0;
                    lightningArea.Create(ref pos, false);

                    blockSize = new Vector2(108, 40);
                    lightningArea = new LightningBoltArea(ref blockSize, "lt4");
                    pos.X = 1560; pos.Y = 384; pos.Z = 0;
                    lightningArea.Create(ref pos, false);


                    EnemyFactory.GetInstance().PreCloneEnemy("PodShocker", 2);
                    EnemyFactory.GetInstance().PreCloneEnemy("PodShooter", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("FlyingPod", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("Turret", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronCrawler", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronWalker", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronShocker", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("Bomber", 12);
                    EnemyFactory.GetInstance().LoadEnemy("GoliathMK2");
                    EnemyFactory.GetInstance().LoadEnemy("PrimeGuardian");

                    //big mat2
                    pos.X = 1184; pos.Y = 736; pos.Z = 0;
                    new LargeMaterial(MaterialType.Energy).Drop(ref pos);

                    pos.X = 2496; pos.Y = 560; pos.Z = 0;
                    new LargeMaterial(MaterialType.Mechanical).Drop(ref pos);

                    pos.X = 1848; pos.Y = 440; pos.Z = 0;
                    new LargeMaterial(MaterialType.Energy).Drop(ref pos);

                    pos.X = 2048; pos.Y = 112; pos.Z = 0;
                    new LargeMaterial(MaterialType.Shard).Drop(ref pos);

                    zero = new Vector3(0f,0f,0f);
                    // The three deadly_spark sounds sit within 8 units of the three surges: (736,
                    // 472) by (736, 468), (1144, 664) by (1136, 660), and (2312, 592) by (2296,
                    // 588).
                    sound = AudioManager.GetPositionedSound("deadly_spark");
                    pos.X = 736;  pos.Y = 472;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("deadly_spark");
                    pos.X = 1144;  pos.Y = 664;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("deadly_spark");
                    pos.X = 2312;  pos.Y = 592;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    // The wind sounds at X 2792, 1896 and 1560 match lightning areas lt1, lt3 and
                    // lt4. The one at X 2304 lies 72 to the left of lt2.
                    sound = AudioManager.GetPositionedSound("wind");
                    pos.X = 2792;  pos.Y = 376;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("wind");
                    pos.X = 2600;  pos.Y = 424;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("wind");
                    pos.X = 2304;  pos.Y = 432;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("wind");
                    pos.X = 1896;  pos.Y = 408;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    sound = AudioManager.GetPositionedSound("wind");
                    pos.X = 1560;  pos.Y = 400;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);


                    sound = AudioManager.GetPositionedSound("deadly_spark");
                    pos.X = 2560;  pos.Y = 12;
                    sound.Position = pos;
                    _currentScreen.SoundList.Add(sound);

                    // Cubes keyed by ids 16, 17, 19 and 18, each dropped only if its id is missing
                    // from AcquiredData.
                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(16))
                    {
                        pos.X = 1120; pos.Y = 680; pos.Z = 0;
                        new DataCube(UI.DataCubeType.BomberHive, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(17))
                    {
                        pos.X = 2112; pos.Y = 600; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Leviathan, true).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(19))
                    {
                        pos.X = 2982; pos.Y = 524; pos.Z = 0;
                        new DataCube(UI.DataCubeType.ZytronGuardian, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(18))
                    {
                        pos.X = 1400; pos.Y = 344; pos.Z = 0;
                        var cube = new DataCube(UI.DataCubeType.Sentinel, true);
                        cube.Drop(ref pos);
                    }

                    break;

                // CORE FINAL
                case 5:
                    // blockSize1 gives the 16 by 8 size for the spring platforms, the door size is
                    // 4 by 12 again, and pos and vel are zeroed for this path.
                    blockSize = new Vector2(4, 12);
                    Vector2 blockSize1 = new Vector2(16,8);
                    pos = Vector3.Zero;
                    vel = Vector3.Zero;
                    // Two scenes are loaded. The first adds only sprites. The second adds its
                    // sprites to the screen and merges its sprite grids and texts into
                    // LastLoadedScene, so later code that reads that scene sees them.
                    Scene LV5ScreenText = (new X10.Trashman.AssetLoader.Content.SCN.CSN.SceneEnding()).GetScene("PlayScreen");
                    _currentScreen.SpriteList.AddRange(LV5ScreenText.Sprites);
                    LV5ScreenText = (new X10.Trashman.AssetLoader.Content.SCN.CSN.Scenecredit()).GetScene("PlayScreen");
                    _currentScreen.SpriteList.AddRange(LV5ScreenText.Sprites);
                    _currentScreen.LastLoadedScene.SpriteGrids.AddRange(LV5ScreenText.SpriteGrids);
                    _currentScreen.LastLoadedScene.Texts.AddRange(LV5ScreenText.Texts);

                    // Five ending emitters are preloaded into the timed pool, each with 1 as the
                    // third argument.
                    TimedEmitParticlePool.Instance.LoadParticle("ending_vakyl", 
                        new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterending_vakyl(), 1);
                    TimedEmitParticlePool.Instance.LoadParticle("ending_ares",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterending_ares(), 1);
                    TimedEmitParticlePool.Instance.LoadParticle("ending_lockon",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterending_lockon(), 1);
                    TimedEmitParticlePool.Instance.LoadParticle("ending_fire",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterending_fire(), 1);
                    TimedEmitParticlePool.Instance.LoadParticle("ending_evacuate",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterending_evacuate(), 1);

                    // Sprites whose names start with rol are given spin: rol_z_c and rol_z_w turn
                    // about Z at -0.5 and 0.5, and rol_y_c and rol_y_w about Y. Other rol names
                    // are left unchanged.
                    foreach (FlatRedBall.Sprite sprite in _currentScreen.LastLoadedScene.Sprites)
                    {
                        if (sprite.Name.StartsWith("rol"))
                        {
                            if (sprite.Name.StartsWith("rol_z_c"))
                            {
                                sprite.RotationZVelocity = -0.5f;
                            }
                            else if (sprite.Name.StartsWith("rol_z_w"))
                            {
                                sprite.RotationZVelocity = 0.5f;
                            }
                            else if (sprite.Name.StartsWith("rol_y_c"))
                            {
                                sprite.RotationYVelocity = -0.5f;
                            }
                            else if (sprite.Name.StartsWith("rol_y_w"))
                            {
                                sprite.RotationYVelocity = 0.5f;
                            }
                        }
                    }

                    // Scene models starting with ac are added to the rotate list at -0.5 and those
                    // starting with aw at 0.5. StartsWith is used here, unlike the Contains check
                    // in stage two.
                    foreach (PositionedModel model in _currentScreen.LastLoadedScene.PositionedModels)
                    {
                        if (model.Name.StartsWith("ac"))
                        {
                            ((PlayScreen) _currentScreen).RotateModelList.Add(model, -0.5f);
                            model.IsAutomaticallyUpdated = true;
                        }
                        else if (model.Name.StartsWith("aw"))
                        {
                            ((PlayScreen) _currentScreen).RotateModelList.Add(model, 0.5f);
                            model.IsAutomaticallyUpdated = true;
                        }
                    }

                    var blastDoorx = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door1");
                    pos.X = 212; pos.Y = 908; pos.Z = 0;
                    blastDoorx.Create(ref pos,true);
                    blastDoorx.Activate = true;
                    _currentScreen.ModelList.Add(blastDoorx.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                     blastDoorx = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door2");
                    pos.X = 492; pos.Y = 636; pos.Z = 0;
                    blastDoorx.Create(ref pos, true);
                    blastDoorx.Activate = true;
                    _currentScreen.ModelList.Add(blastDoorx.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                     blastDoorx = new BlastDoor(ref blockSize, Direction.Up, true, Direction.Right, 40, 50, "door3");
                    pos.X = 964; pos.Y = 636; pos.Z = 0;
                    blastDoorx.Create(ref pos, true);
                    blastDoorx.Activate = false;
                    _currentScreen.ModelList.Add(blastDoorx.AttachModel("Content/LVL/GRP/Model/LV_gate_junkyard_new"));

                    // The first spring platform is at (1152, 712). The loops below build zigzag
                    // stairs of them.
                    SpringPlatform platform = new SpringPlatform(ref blockSize1, "p1");
                    pos.X = 1152; pos.Y = 712; pos.Z = 0;
                    platform.Create(ref pos, true);
                    _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                    platform.Model.RelativeY = 8;

                    // Each step moves 32 left and 16 up: p2 at (1120, 744) through p6 at (992,
                    // 808).
                    for (int i = 0; i < 5; i++)
                    {
                        // Names are built from the loop index, so this loop produces p2 to p6.
                        // Each later loop starts where the previous one stopped.
                        platform = new SpringPlatform(ref blockSize1, "p" + (2 + i));
                        pos.X = 1120 - i * 32; pos.Y = 744 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p7 sits 80 above p6, at (992, 888), before the next flight turns right.
                    platform = new SpringPlatform(ref blockSize1, "p7");
                    pos.X = 992; pos.Y = 888; pos.Z = 0;
                    platform.Create(ref pos, true);
                    _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                    platform.Model.RelativeY = 8;

                    // p8 to p12 run 32 right and 16 up per step, from (1024, 920) to (1152, 984).
                    for (int i = 0; i < 5; i++)
                    {
                        platform = new SpringPlatform(ref blockSize1, "p" + (8 + i));
                        pos.X = 1024 + i * 32; pos.Y = 920 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p13 to p17 turn left again, from (1120, 1016) to (992, 1080).
                    for (int i = 0; i < 5; i++)
                    {
                        platform = new SpringPlatform(ref blockSize1, "p" + (13 + i));
                        pos.X = 1120 - i * 32; pos.Y = 1016 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p18 to p22 run right from (1024, 1112) to (1152, 1176).
                    for (int i = 0; i < 5; i++)
                    {
                        platform = new SpringPlatform(ref blockSize1, "p" + (18 + i));
                        pos.X = 1024 + i * 32; pos.Y = 1112 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p23 to p27 run left from (1120, 1208) to (992, 1272).
                    for (int i = 0; i < 5; i++)
                    {
                        platform = new SpringPlatform(ref blockSize1, "p" + (23 + i));
                        pos.X = 1120 - i * 32; pos.Y = 1208 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p28 to p32 continue left from (888, 1304) to (760, 1368).
                    for (int i = 0; i < 5; i++)
                    {
                        platform = new SpringPlatform(ref blockSize1, "p" + (28 + i));
                        pos.X = 888 - i * 32; pos.Y = 1304 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p33 to p37 run right from (792, 1400) to (920, 1464).
                    for (int i = 0; i < 5; i++)
                    {
                        platform = new SpringPlatform(ref blockSize1, "p" + (33 + i));
                        pos.X = 792 + i * 32; pos.Y = 1400 + i * 16; pos.Z = 0;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    // p38 to p41 finish the climb near Y 1448 to 1464, spread from X 968 to 1152.
                    platform = new SpringPlatform(ref blockSize1, "p38");
                    pos.X = 968; pos.Y = 1448; pos.Z = 0;
                    platform.Create(ref pos, true);
                    _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                    platform.Model.RelativeY = 8;

                    platform = new SpringPlatform(ref blockSize1, "p39");
                    pos.X = 1016; pos.Y = 1464; pos.Z = 0;
                    platform.Create(ref pos, true);
                    _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                    platform.Model.RelativeY = 8;

                    platform = new SpringPlatform(ref blockSize1, "p40");
                    pos.X = 1104; pos.Y = 1464; pos.Z = 0;
                    platform.Create(ref pos, true);
                    _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                    platform.Model.RelativeY = 8;

                    platform = new SpringPlatform(ref blockSize1, "p41");
                    pos.X = 1152; pos.Y = 1464; pos.Z = 0;
                    platform.Create(ref pos, true);
                    _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                    platform.Model.RelativeY = 8;

                    Vector2 blockSize2 = new Vector2(32, 8);
                    // The 32 by 8 core lift, named lift1, created at (1072, 616, -2).
                    FloatingPlatform floatingPlatform = new FloatingPlatform(ref blockSize2, "lift1");
                    pos.X = 1072; pos.Y = 616; pos.Z = -2;
                    floatingPlatform.Create(ref pos, true);
                    pos.X = 1072; pos.Y = 616; pos.Z = -2;
                    vel.X = 1072; vel.Y = 136; vel.Z = -2;
                    // Vertical travel down 480 units, from 616 to 136, with all three flags false.
                    floatingPlatform.SetMoveDirection(ref pos, ref vel, 50, false, false, false);
                    floatingPlatform.PlaySoundOnStart = true;
                    _currentScreen.ModelList.Add(floatingPlatform.AttachModel("Content/LVL/GRP/Model/LV5_core_elevator"));
                    // The lift model is turned -90 degrees about Y and raised 8 units.
                    floatingPlatform.Model.RelativeRotationY = -MathHelper.PiOver2;
                    floatingPlatform.Model.RelativeY = 8;
                    // Explode is set only on this platform.
                    floatingPlatform.Explode = true;

                    // A hand-built PositionedModel. Its XNA model is loaded through
                    // FlatRedBallServices into the PlayScreen content manager, then it is attached
                    // to the lift so it follows the lift's movement.
                    PositionedModel innerBoard = new PositionedModel();
                    innerBoard.Name = "coreLift";
                    innerBoard.XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>(@"Content/LVL/GRP/Model/LV5_core_inner_lift", "PlayScreen");
                    innerBoard.ModelFileName = "coreLift";
                    // Attached with false as the second argument; the relative scale, position and
                    // rotation written next are then the offsets from the lift.
                    innerBoard.AttachTo(floatingPlatform, false);
                    innerBoard.ScaleY = 0.5f;
                    innerBoard.RelativePosition.Y = 7.5f;
                    innerBoard.RelativeRotationY = -MathHelper.PiOver2;
                    _currentScreen.ModelList.Add(innerBoard);

                    // All four unlock events, indices 1 to 4, must be true. Only then does the
                    // core visibly run: two named sprites spin, cc and cw models turn, and the
                    // core_lift emitters are added.
                    if (GameSetting.LV5UnlockedEvent[1] && GameSetting.LV5UnlockedEvent[2]
                        && GameSetting.LV5UnlockedEvent[3] && GameSetting.LV5UnlockedEvent[4])
                    {
                        ((Sprite)_currentScreen.LastLoadedScene.Sprites.FindByName("core_c")).RotationZVelocity = -0.5f;
                        ((Sprite)_currentScreen.LastLoadedScene.Sprites.FindByName("core_cw")).RotationZVelocity = 0.5f;
                        // Models starting with cc get a Y rotation speed of 0.2 and those starting
                        // with cw get -0.2, with automatic updating switched on so the engine
                        // applies the speed.
                        for (int i = 0; i < _currentScreen.LastLoadedScene.PositionedModels.Count; i++)
                        {
                            PositionedModel model = _currentScreen.LastLoadedScene.PositionedModels[i];

                            if (model.Name.StartsWith("cc"))
                            {
                                model.RotationYVelocity = 0.2f;
                                model.IsAutomaticallyUpdated = true;
                            }
                            else if (model.Name.StartsWith("cw"))
                            {
                                model.RotationYVelocity = -0.2f;
                                model.IsAutomaticallyUpdated = true;
                            }
                        }

                        // Loads the core_lift emitter list under the PlayScreen name.
                        var emmiterList =
                            (new X10.Trashman.AssetLoader.Content.EMX.TMD.Emittercore_lift()).GetEmitterList("PlayScreen");

                        foreach (Emitter emitter in emmiterList)
                        {
                            // Each emitter is moved from its authored position by (1072, 472, 0).
                            // X 1072 is the lift's column, and Y 472 lies within the lift's span
                            // from 136 to 616.
                            emitter.Position += new Vector3(1072, 472, 0);
                        }

                        // Emitters 4 and 5 are turned to 45 degrees about Y and 6 and 7 to 315
                        // degrees, so the list has to hold at least eight emitters for these index
                        // lookups.
                        emmiterList[4].RotationY = MathHelper.ToRadians(45);
                        emmiterList[5].RotationY = MathHelper.ToRadians(45);
                        emmiterList[6].RotationY = MathHelper.ToRadians(315);
                        emmiterList[7].RotationY = MathHelper.ToRadians(315);
                        // The emitters go to ToAddEmitterList rather than straight to an emitter
                        // list; the screen picks them up from there.
                        _currentScreen.ToAddEmitterList.AddRange(emmiterList);
                    }

                    // Unlock event 1 on its own adds three 12 by 8 spring platforms, rp1 to rp3,
                    // at Z -2.
                    if (GameSetting.LV5UnlockedEvent[1])
                    {
                        //spring platform that leads to outside
                        blockSize2 = new Vector2(12, 8);
                        platform = new SpringPlatform(ref blockSize2, "rp1");
                        pos.X = 824; pos.Y = 808; pos.Z = -2;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;

                        platform = new SpringPlatform(ref blockSize2, "rp2");
                        pos.X = 792; pos.Y = 840; pos.Z = -2;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;

                        platform = new SpringPlatform(ref blockSize2, "rp3");
                        pos.X = 840; pos.Y = 872; pos.Z = -2;
                        platform.Create(ref pos, true);
                        _currentScreen.ModelList.Add(platform.AttachModel("Content/LVL/GRP/Model/LV5_core_platform_2"));
                        platform.Model.RelativeY = 8;
                    }

                    blockSize1 = new Vector2(16, 4);
                    // blockSize1 is reused as 16 by 4 for a crushing moveable object at (824,
                    // 760).
                    MoveableObject movable = new MoveableObject(ref blockSize1, "mov0");
                    pos.X = 824; pos.Y = 760; pos.Z = 0;
                    movable.Create(ref pos, true);
                    movable.CrushingFlag = true;

                    //conveyor
                    blockSize2 = new Vector2(96, 4);
                    // The conveyors in this stage use 32, not 30, as their second argument, and
                    // sit at Z -2.
                    Conveyor conveyor = new Conveyor(ref blockSize2, 32, false, true, "c1");
                    pos.X = 640; pos.Y = 1004; pos.Z = -2;
                    conveyor.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    blockSize2 = new Vector2(96, 4);
                    conveyor = new Conveyor(ref blockSize2, 32, false, true, "c2");
                    pos.X = 352; pos.Y = 1052; pos.Z = -2;
                    conveyor.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    blockSize2 = new Vector2(64, 4);
                    conveyor = new Conveyor(ref blockSize2, 32, true, true, "c3");
                    pos.X = 488; pos.Y = 1172; pos.Z = -2;
                    conveyor.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    blockSize2 = new Vector2(48, 4);
                    conveyor = new Conveyor(ref blockSize2, 32, false, true, "c4");
                    pos.X = 600; pos.Y = 1156; pos.Z = -2;
                    conveyor.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));

                    blockSize2 = new Vector2(32, 4);
                    conveyor = new Conveyor(ref blockSize2, 32, true, true, "c5");
                    pos.X = 728; pos.Y = 1156; pos.Z = -2;
                    conveyor.Create(ref pos, true);
                    _currentScreen.ModelList.AddRange(conveyor.AttachModel("Content/LVL/GRP/Model/LV_conveyor"));


                    // First crusher room: half-extents 128 by 72 around (232, 1048), covering X
                    // 104 to 360 and Y 976 to 1120.
                    region = new AxisAlignedRectangle();
                    region.ScaleX = 128;
                    region.ScaleY = 72;
                    region.Position = new Vector3(232, 1048, 0);

                    blockSize2 = new Vector2(32, 12);
                    // Each CrushingWall gets a size, a start point, an end point 24 units away in
                    // X, the region and a name. cw1 moves from 176 to 200 and cw2 from 288 to 264,
                    // so the pair close toward each other.
                    CrushingWall crush = new CrushingWall(ref blockSize2, new Vector3(176,988,-2), new Vector3(200,988,-2), region, "cw1");
                    pos.X = 176; pos.Y = 988; pos.Z = -2;
                    crush.Create(ref pos, false);
                    // NextWallInvokeFactor 0.3 is set on cw1 and cw2, the walls that have a
                    // follower added further down, and not on cw3 or cw4.
                    crush.NextWallInvokeFactor = 0.3f;
                    // Each 12-high wall carries an extra 32 by 4 polygon placed 16 units above it,
                    // and its model is raised 4.
                    crush.AttachedPolygon = new AxisAlignedRectangle(32, 4);
                    crush.AttachedPolygon.RelativeY = 16;
                    _currentScreen.ModelList.Add(crush.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    crush.Model.RelativeY = 4;


                    blockSize2 = new Vector2(32, 12);
                    CrushingWall crush1 = new CrushingWall(ref blockSize2, new Vector3(288,988,-2), new Vector3(264,988,-2), region, "cw2");
                    pos.X = 288; pos.Y = 988; pos.Z = -2;
                    crush1.Create(ref pos, false);
                    crush1.NextWallInvokeFactor = 0.3f;
                    // CrushingFlag is set on cw2 and cw4, the right-hand walls moving left.
                    crush1.CrushingFlag = true;
                    crush1.AttachedPolygon = new AxisAlignedRectangle(32, 4);
                    crush1.AttachedPolygon.RelativeY = 16;
                    _currentScreen.ModelList.Add(crush1.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    crush1.Model.RelativeY = 4;

                    blockSize2 = new Vector2(32, 12);
                    CrushingWall crush2 = new CrushingWall(ref blockSize2, new Vector3(176,1020,-2), new Vector3(200,1020,-2), region, "cw3");
                    pos.X = 176; pos.Y = 1020; pos.Z = -2;
                    crush2.Create(ref pos, false);
                    crush2.AttachedPolygon = new AxisAlignedRectangle(32, 4);
                    crush2.AttachedPolygon.RelativeY = 16;
                    _currentScreen.ModelList.Add(crush2.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    crush2.Model.RelativeY = 4;

                    blockSize2 = new Vector2(32, 12);
                    CrushingWall crush3 = new CrushingWall(ref blockSize2, new Vector3(288,1020,-2), new Vector3(264,1020,-2), region, "cw4");
                    pos.X = 288; pos.Y = 1020; pos.Z = -2;
                    crush3.Create(ref pos, false);
                    crush3.CrushingFlag = true;
                    crush3.AttachedPolygon = new AxisAlignedRectangle(32, 4);
                    crush3.AttachedPolygon.RelativeY = 16;
                    _currentScreen.ModelList.Add(crush3.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    crush3.Model.RelativeY = 4;

                    // Links the pairs: cw1 leads to cw3 and cw2 to cw4, the walls 32 units higher
                    // in each column.
                    crush.NextWall.Add(crush2);
                    crush1.NextWall.Add(crush3);

                    // Second crusher room, covering X 64 to 288 and Y 976 to 1232.
                    region = new AxisAlignedRectangle();
                    region.ScaleX = 112;
                    region.ScaleY = 128;
                    region.Position = new Vector3(176, 1104, 0);

                    blockSize2 = new Vector2(32, 16);
                    CrushingWall crush4 = new CrushingWall(ref blockSize2, new Vector3(72,1056,-2), new Vector3(96,1056,-2), region, "cw5");
                    pos.X = 72; pos.Y = 1056; pos.Z = -2;
                    crush4.Create(ref pos, false);
                    crush4.NextWallInvokeFactor = 0.3f;
                    crush4.CrushingFlag = true;
                    _currentScreen.ModelList.Add(crush4.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));

                    blockSize2 = new Vector2(32, 8);
                    CrushingWall crush5 = new CrushingWall(ref blockSize2, new Vector3(72,1088,-2), new Vector3(96,1088,-2), region, "cw6");
                    pos.X = 72; pos.Y = 1088; pos.Z = -2;
                    crush5.Create(ref pos, false);
                    crush5.NextWallInvokeFactor = 0.3f;
                    crush5.CrushingFlag = true;
                    // cw6 and cw7 carry a 32 by 16 attached polygon with no relative offset,
                    // taller than the 32 by 4 polygons on the 12-high walls.
                    crush5.AttachedPolygon = new AxisAlignedRectangle(32, 16);
                    _currentScreen.ModelList.Add(crush5.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));

                    blockSize2 = new Vector2(32, 8);
                    CrushingWall crush6 = new CrushingWall(ref blockSize2, new Vector3(184,1088,-2), new Vector3(160,1088,-2), region, "cw7");
                    pos.X = 184; pos.Y = 1088; pos.Z = -2;
                    crush6.Create(ref pos, false);
                    crush6.NextWallInvokeFactor = 0.3f;
                    crush6.AttachedPolygon = new AxisAlignedRectangle(32, 16);
                    _currentScreen.ModelList.Add(crush6.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));

                    blockSize2 = new Vector2(32, 12);
                    CrushingWall crush7 = new CrushingWall(ref blockSize2, new Vector3(72,1116,-2), new Vector3(96,1116,-2), region, "cw8");
                    pos.X = 72; pos.Y = 1116; pos.Z = -2;
                    crush7.Create(ref pos, false);
                    crush7.CrushingFlag = true;
                    crush7.AttachedPolygon = new AxisAlignedRectangle(32, 4);
                    crush7.AttachedPolygon.RelativeY = 16;
                    _currentScreen.ModelList.Add(crush7.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    crush7.Model.RelativeY = 4;


                    blockSize2 = new Vector2(32, 12);
                    CrushingWall crush8 = new CrushingWall(ref blockSize2, new Vector3(184,1116,-2), new Vector3(160,1116,-2), region, "cw9");
                    pos.X = 184; pos.Y = 1116; pos.Z = -2;
                    crush8.Create(ref pos, false);
                    crush8.AttachedPolygon = new AxisAlignedRectangle(32, 4);
                    crush8.AttachedPolygon.RelativeY = 16;
                    _currentScreen.ModelList.Add(crush8.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    crush8.Model.RelativeY = 4;

                    // cw5 branches to both cw6 and cw7. cw6 then leads to cw8 and cw7 to cw9, so
                    // this room fires as a small tree of walls.
                    crush4.NextWall.Add(crush5);
                    crush4.NextWall.Add(crush6);

                    crush5.NextWall.Add(crush7);
                    crush6.NextWall.Add(crush8);

                    // Piston room covering X 332 to 732 and Y 1000 to 1120.
                    region = new AxisAlignedRectangle();
                    region.ScaleX = 200;
                    region.ScaleY = 60;
                    region.Position = new Vector3(532, 1060, 0);

                    blockSize2 = new Vector2(14, 4);
                    // Each Piston gets a size, two points 40 apart in Y, the region, a 0 or 1, a
                    // Direction and a name. pis1 to pis3 step 32 left and 16 up: pis1 runs 1068 to
                    // 1028, pis2 1084 to 1044, pis3 1100 to 1060.
                    Piston piston = new Piston(ref blockSize2, new Vector3(528,1068,-2), new Vector3(528,1028,-2), region, 0,Direction.Down, "pis1");
                    pos.X = 528; pos.Y = 1068; pos.Z = -2;
                    piston.Create(ref pos, true);
                    piston.CrushingFlag = true;
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    // Down pistons lower their model 4 units. The Up pistons below raise it 4
                    // units and also turn it by Pi about Z.
                    piston.Model.RelativeY = -4;

                    blockSize2 = new Vector2(14, 4);
                    piston = new Piston(ref blockSize2, new Vector3(496,1084,-2), new Vector3(496,1044,-2), region, 1, Direction.Down, "pis2");
                    pos.X = 496; pos.Y = 1084; pos.Z = -2;
                    piston.Create(ref pos, true);
                    piston.CrushingFlag = true;
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    piston.Model.RelativeY = -4;

                    blockSize2 = new Vector2(14, 4);
                    piston = new Piston(ref blockSize2, new Vector3(464,1100,-2), new Vector3(464,1060,-2), region, 0, Direction.Down, "pis3");
                    pos.X = 464; pos.Y = 1100; pos.Z = -2;
                    piston.Create(ref pos, true);
                    piston.CrushingFlag = true;
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    piston.Model.RelativeY = -4;

                    blockSize2 = new Vector2(16, 4);
                    // mov1 to mov3 each sit 8 units below the lower point of the piston sharing
                    // their X: 1020 under 1028, 1036 under 1044, 1052 under 1060.
                    movable = new MoveableObject(ref blockSize2, "mov1");
                    pos.X = 528; pos.Y = 1020; pos.Z = 0;
                    movable.Create(ref pos, true);

                    blockSize2 = new Vector2(16, 4);
                    movable = new MoveableObject(ref blockSize2, "mov2");
                    pos.X = 496; pos.Y = 1036; pos.Z = 0;
                    movable.Create(ref pos, true);

                    blockSize2 = new Vector2(16, 4);
                    movable = new MoveableObject(ref blockSize2, "mov3");
                    pos.X = 464; pos.Y = 1052; pos.Z = 0;
                    movable.Create(ref pos, true);


                    // Region for the two Z-axis pistons, covering X 188 to 500 and Y 1040 to 1120.
                    region = new AxisAlignedRectangle();
                    region.ScaleX = 156;
                    region.ScaleY = 40;
                    region.Position = new Vector3(344, 1080, 0);

                    blockSize2 = new Vector2(12, 12);
                    // PistonZ takes a single point at Z -32 plus the region and a number, 0 here
                    // and 0.75 for piz2. Its model is pushed 8 further back in Z.
                    PistonZ pistonz = new PistonZ(ref blockSize2, new Vector3(380,1068,-32), region, 0, "piz1");
                    pos.X = 380; pos.Y = 1068; pos.Z = -32;
                    pistonz.Create(ref pos, true);
                    _currentScreen.ModelList.Add(pistonz.AttachModel("Content/LVL/GRP/Model/lv5_piston_z"));
                    pistonz.Model.RelativeZ = -8;


                    blockSize2 = new Vector2(12, 12);
                    pistonz = new PistonZ(ref blockSize2, new Vector3(308,1068,-32), region, 0.75f, "piz2");
                    pos.X = 308; pos.Y = 1068; pos.Z = -32;
                    pistonz.Create(ref pos, true);
                    _currentScreen.ModelList.Add(pistonz.AttachModel("Content/LVL/GRP/Model/lv5_piston_z"));
                    pistonz.Model.RelativeZ = -8;


                    // Region covering X 192 to 432 and Y 1136 to 1232, for two Up pistons.
                    region = new AxisAlignedRectangle();
                    region.ScaleX = 120;
                    region.ScaleY = 48;
                    region.Position = new Vector3(312, 1184, 0);

                    blockSize2 = new Vector2(14, 4);
                    // pis4 and pis5 travel upward, from 1156 to 1196 and from 1172 to 1212. Their
                    // second numbers are 0 and 1, as in the first piston group.
                    piston = new Piston(ref blockSize2, new Vector3(280,1156,-2), new Vector3(280,1196,-2), region, 0, Direction.Up, "pis4");
                    pos.X = 280; pos.Y = 1156; pos.Z = -2;
                    piston.Create(ref pos, true);
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    piston.Model.RelativeY = 4;
                    piston.Model.RelativeRotationZ = MathHelper.Pi;

                    blockSize2 = new Vector2(14, 4);
                    piston = new Piston(ref blockSize2, new Vector3(312,1172,-2), new Vector3(312,1212,-2), region, 1, Direction.Up, "pis5");
                    pos.X = 312; pos.Y = 1172; pos.Z = -2;
                    piston.Create(ref pos, true);
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    piston.Model.RelativeY = 4;
                    piston.Model.RelativeRotationZ = MathHelper.Pi;

                    blockSize2 = new Vector2(16, 4);
                    // mov4 and mov5 sit 8 units above the upper point of their pistons and have
                    // CrushingFlag set.
                    movable = new MoveableObject(ref blockSize2, "mov4");
                    pos.X = 280; pos.Y = 1204; pos.Z = 0;
                    movable.Create(ref pos, true);
                    movable.CrushingFlag = true;

                    blockSize2 = new Vector2(16, 4);
                    movable = new MoveableObject(ref blockSize2, "mov5");
                    pos.X = 312; pos.Y = 1220; pos.Z = 0;
                    movable.Create(ref pos, true);
                    movable.CrushingFlag = true;

                    region = new AxisAlignedRectangle();
                    region.ScaleX = 164;
                    region.ScaleY = 48;
                    region.Position = new Vector3(356, 1184, 0);

                    // Three 16 by 32 walls moving up from around 1160 to 1200, with models turned
                    // 90 degrees about Z. cw12 starts lower, at 1144.
                    blockSize2 = new Vector2(16, 32);
                    CrushingWall static1 = new CrushingWall(ref blockSize2, new Vector3(344,1160,-2), new Vector3(344,1200,-2), region, "cw10");
                    pos.X = 344; pos.Y = 1160; pos.Z = -2;
                    static1.Create(ref pos, false);
                    static1.NextWallInvokeFactor = 0.5f;
                    _currentScreen.ModelList.Add(static1.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    static1.Model.RelativeRotationZ = MathHelper.PiOver2;

                    blockSize2 = new Vector2(16, 32);
                    CrushingWall static2 = new CrushingWall(ref blockSize2, new Vector3(376,1160,-2), new Vector3(376,1200,-2), region, "cw11");
                    pos.X = 376; pos.Y = 1160; pos.Z = -2;
                    static2.Create(ref pos, false);
                    _currentScreen.ModelList.Add(static2.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    static2.Model.RelativeRotationZ = MathHelper.PiOver2;

                    blockSize2 = new Vector2(16, 32);
                    CrushingWall static3 = new CrushingWall(ref blockSize2, new Vector3(408,1144,-2), new Vector3(408,1200,-2), region, "cw12");
                    pos.X = 408; pos.Y = 1144; pos.Z = -2;
                    static3.Create(ref pos, false);
                    _currentScreen.ModelList.Add(static3.AttachModel("Content/LVL/GRP/Model/lv5_crushing_wall"));
                    static3.Model.RelativeRotationZ = MathHelper.PiOver2;

                    // cw10 fans out to cw11 and cw12. Only cw10 has NextWallInvokeFactor set, here
                    // to 0.5.
                    static1.NextWall.Add(static2);
                    static1.NextWall.Add(static3);



                    // A wider 48 by 4 moveable object at (376, 1236), 36 above the walls' end Y of
                    // 1200.
                    blockSize2 = new Vector2(48, 4);
                    movable = new MoveableObject(ref blockSize2, "mov6");
                    pos.X = 376; pos.Y = 1236; pos.Z = 0;
                    movable.Create(ref pos, true);
                    movable.CrushingFlag = true;

                    region = new AxisAlignedRectangle();
                    region.ScaleX = 156;
                    region.ScaleY = 40;
                    region.Position = new Vector3(532, 1188, 0);

                    blockSize2 = new Vector2(12, 12);
                    // Another PistonZ named piz2, on its own in a region centred at (532, 1188).
                    pistonz = new PistonZ(ref blockSize2, new Vector3(532,1188,-32), region, 0, "piz2");
                    pos.X = 532; pos.Y = 1188; pos.Z = -32;
                    pistonz.Create(ref pos, true);
                    _currentScreen.ModelList.Add(pistonz.AttachModel("Content/LVL/GRP/Model/lv5_piston_z"));
                    pistonz.Model.RelativeZ = -8;

                    region = new AxisAlignedRectangle();
                    region.ScaleX = 164;
                    region.ScaleY = 48;
                    region.Position = new Vector3(600, 1184, 0);

                    blockSize2 = new Vector2(14, 4);
                    // pis6 is a Down piston from 1196 to 1164 with CrushingFlag set.
                    piston = new Piston(ref blockSize2, new Vector3(600,1196,-2), new Vector3(600,1164,-2), region, 0,Direction.Down, "pis6");
                    pos.X = 600; pos.Y = 1196; pos.Z = -2;
                    piston.Create(ref pos, true);
                    piston.CrushingFlag = true;
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    piston.Model.RelativeY = -4;

                    region = new AxisAlignedRectangle();
                    region.ScaleX = 164;
                    region.ScaleY = 48;
                    region.Position = new Vector3(776, 1184, 0);

                    blockSize2 = new Vector2(14, 4);
                    // pis7 is an Up piston from 1164 to 1196. mov7 sits 8 above its upper point
                    // and has CrushingFlag set.
                    piston = new Piston(ref blockSize2, new Vector3(776,1164,-2), new Vector3(776,1196,-2), region, 0, Direction.Up, "pis7");
                    pos.X = 776; pos.Y = 1164; pos.Z = -2;
                    piston.Create(ref pos, true);
                    _currentScreen.ModelList.Add(piston.AttachModel("Content/LVL/GRP/Model/lv5_piston"));
                    piston.Model.RelativeY = 4;
                    piston.Model.RelativeRotationZ = MathHelper.Pi;

                    blockSize2 = new Vector2(16, 4);
                    movable = new MoveableObject(ref blockSize2, "mov7");
                    pos.X = 776; pos.Y = 1204; pos.Z = 0;
                    movable.Create(ref pos, true);
                    movable.CrushingFlag = true;

                    //create green hex
                    if (!GameSetting.LV5UnlockedEvent[2])
                    {
                        // The four green hex platforms exist only while unlock event 2 is false.
                        // They are 32 apart in X, from 808 to 904, at Y 1132, and alternate Z
                        // between 9.2376 and -9.2376.
                        blockSize1 = new Vector2(16, 4);
                        ModelObject greenHex = new ModelObject(ref blockSize1, "g1");
                        pos.X = 808; pos.Y = 1132; pos.Z = 9.2376f;
                        greenHex.Create(ref pos, true);
                        _currentScreen.ModelList.Add(greenHex.AttachModel("Content/LVL/GRP/Model/lv5_green_hex"));
                        // The hex model is scaled 2.66666 in X and Z and flattened to 0.5 in Y.
                        greenHex.Model.ScaleX = 2.66666f;
                        greenHex.Model.ScaleY = 0.5f;
                        greenHex.Model.ScaleZ = 2.66666f;

                        blockSize1 = new Vector2(16, 4);
                        greenHex = new ModelObject(ref blockSize1, "g2");
                        pos.X = 840; pos.Y = 1132; pos.Z = -9.2376f;
                        greenHex.Create(ref pos, true);
                        _currentScreen.ModelList.Add(greenHex.AttachModel("Content/LVL/GRP/Model/lv5_green_hex"));
                        greenHex.Model.ScaleX = 2.66666f;
                        greenHex.Model.ScaleY = 0.5f;
                        greenHex.Model.ScaleZ = 2.66666f;

                        blockSize1 = new Vector2(16, 4);
                        greenHex = new ModelObject(ref blockSize1, "g3");
                        pos.X = 872; pos.Y = 1132; pos.Z = 9.2376f;
                        greenHex.Create(ref pos, true);
                        _currentScreen.ModelList.Add(greenHex.AttachModel("Content/LVL/GRP/Model/lv5_green_hex"));
                        greenHex.Model.ScaleX = 2.66666f;
                        greenHex.Model.ScaleY = 0.5f;
                        greenHex.Model.ScaleZ = 2.66666f;

                        blockSize1 = new Vector2(16, 4);
                        greenHex = new ModelObject(ref blockSize1, "g4");
                        pos.X = 904; pos.Y = 1132; pos.Z = -9.2376f;
                        greenHex.Create(ref pos, true);
                        _currentScreen.ModelList.Add(greenHex.AttachModel("Content/LVL/GRP/Model/lv5_green_hex"));
                        greenHex.Model.ScaleX = 2.66666f;
                        greenHex.Model.ScaleY = 0.5f;
                        greenHex.Model.ScaleZ = 2.66666f;
                    }

                    // These surges are one unit thin in one dimension, forming lines up to 128
                    // long, and unlike the surges in earlier stages are created with true.
                    blockSize1 = new Vector2(1, 16);
                    ElectricSurge surgex = new ElectricSurge(ref blockSize1, 75, "l1");
                    pos.X = 1568; pos.Y = 1224; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(128, 1);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l2");
                    pos.X = 1784; pos.Y = 1196; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 20);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l3");
                    pos.X = 1976; pos.Y = 1292; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(16, 1);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l4");
                    pos.X = 2208; pos.Y = 1040; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 12);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l5");
                    pos.X = 2008; pos.Y = 1084; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 12);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l6");
                    pos.X = 2024; pos.Y = 1084; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 12);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l7");
                    pos.X = 2016; pos.Y = 1084; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 12);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l8");
                    pos.X = 1880; pos.Y = 1108; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 20);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l9");
                    pos.X = 1896; pos.Y = 1068; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 28);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l10");
                    pos.X = 1800; pos.Y = 1076; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(128, 1);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l11");
                    pos.X = 1856; pos.Y = 1056; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 20);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l12");
                    pos.X = 1672; pos.Y = 1068; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    blockSize1 = new Vector2(1, 20);
                    surgex = new ElectricSurge(ref blockSize1, 75, "l13");
                    pos.X = 1640; pos.Y = 1068; pos.Z = 0;
                    surgex.Create(ref pos, true);

                    // Laser turrets take a Direction and a name, then go to DrawableBatchList as
                    // themselves after their model is attached.
                    LaserTurret lturret = new LaserTurret(Direction.Up, "t1");
                    pos.X = 1404; pos.Y = 1208; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Down, "t2");
                    pos.X = 1484; pos.Y = 1248; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Up, "t3");
                    pos.X = 1644; pos.Y = 1224; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Down, "t4");
                    pos.X = 1644; pos.Y = 1264; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Up, "t5");
                    pos.X = 1924; pos.Y = 1232; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Up, "t6");
                    pos.X = 1948; pos.Y = 1256; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Up, "t7");
                    pos.X = 2084; pos.Y = 1232; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Down, "t8");
                    // t8 is turned by Pi about Y before Create, the only turret given a rotation
                    // here.
                    lturret.RotationY = MathHelper.Pi;
                    pos.X = 1996; pos.Y = 1120; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    lturret = new LaserTurret(Direction.Up, "t9");
                    pos.X = 2180; pos.Y = 1080; pos.Z = 0;
                    lturret.Create(ref pos, true);
                    lturret.AttachModel("Content/LVL/GRP/Model/lv5_turret");
                    _currentScreen.DrawableBatchList.Add(lturret);

                    blockSizeZ = new Vector2(16, 20);
                    // A 16 by 20 regeneration area at (1288, 1000).
                    RegenerateArea regenArea = new RegenerateArea(ref blockSizeZ, "re1");
                    pos.X = 1288; pos.Y = 1000; pos.Z = 0;
                    regenArea.Create(ref pos, true);

                    blockSizeZ = new Vector2(24, 4);
                    // fp1 and fp2 are 24 by 4 hex platforms created with false and registered with
                    // CollisionData by hand. fp1 runs from X 1696 to 1856 with 0.5 as the extra
                    // argument, fp2 from 1952 to 1760 with 1.
                    FloatingPlatform floatPlatform = new FloatingPlatform(ref blockSizeZ, "fp1");
                    pos.X = 1696; pos.Y = 1212; pos.Z = 0;
                    floatPlatform.Create(ref pos,false);
                    pos.X = 1696; pos.Y = 1212; pos.Z = 0;
                    vel.X = 1856; vel.Y = 1212; vel.Z = 0;
                    floatPlatform.SetMoveDirection(ref pos, ref vel, 40, true, false, false, 0.5f);
                    floatPlatform.ActivateRadius = 24;
                    CollisionData.AddMoveableObject(floatPlatform);
                    _currentScreen.ModelList.Add(floatPlatform.AttachModel("Content/LVL/GRP/Model/LV5_blue_hex"));
                    // The blue hex model is scaled 3 in X and Z, flattened to 0.5 in Y, and left
                    // at relative Y 0.
                    floatPlatform.Model.ScaleZ = 3;
                    floatPlatform.Model.ScaleX = 3;
                    floatPlatform.Model.ScaleY = 0.5F;
                    floatPlatform.Model.RelativeY = 0;

                    floatPlatform = new FloatingPlatform(ref blockSizeZ, "fp2");
                    pos.X = 1952; pos.Y = 1068; pos.Z = 0;
                    floatPlatform.Create(ref pos,false);
                    pos.X = 1952; pos.Y = 1068; pos.Z = 0;
                    vel.X = 1760; vel.Y = 1068; vel.Z = 0;
                    floatPlatform.SetMoveDirection(ref pos, ref vel, 40, true, false, false, 1f);
                    floatPlatform.ActivateRadius = 24;
                    CollisionData.AddMoveableObject(floatPlatform);
                    _currentScreen.ModelList.Add(floatPlatform.AttachModel("Content/LVL/GRP/Model/LV5_blue_hex"));
                    floatPlatform.Model.ScaleZ = 3;
                    floatPlatform.Model.ScaleX = 3;
                    floatPlatform.Model.ScaleY = 0.5F;
                    floatPlatform.Model.RelativeY = 0;

                    blockSizeZ = new Vector2(16, 16);
                    destroyableObject = new GrenadeDestroyableObject(ref blockSizeZ, "gas1");
                    pos.X = 2056; pos.Y = 1152; pos.Z = 0;
                    destroyableObject.Create(ref pos, true);
                    _currentScreen.ModelList.Add(destroyableObject.AttachModel("Content/LVL/GRP/Model/LV_destroyable_wall_01"));
                    destroyableObject.Model.ScaleX = 1.5F;
                    destroyableObject.Model.ScaleY = 1.5F;
                    destroyableObject.Model.ScaleZ = 1.5F;
                    destroyableObject.Model.RelativeY = -16;


                    CoreWeapon.LoadPrototype();

                    // The single LV5EventController instance is added to ProcessManager.
                    ProcessManager.AddProcess(LV5EventController.GetInstance());
                    
                    // The result is not kept. The call only loads the zytron texture into the
                    // PlayScreen content manager ahead of use.
                    FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Content/LVL/GRP/zytron", "PlayScreen");

                    // The laser charge and shot emitters are loaded with 10 as the third argument,
                    // where every other timed emitter load in this file passes 1.
                    TimedEmitParticlePool.Instance.LoadParticle("laser_charge",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterlaser_charge(), 10);
                    TimedEmitParticlePool.Instance.LoadParticle("laser_shot",
                        new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterlaser_shot(), 10);

                    CoreWeapon.LoadPrototype();

                    // Stage five preloads the same set of enemy types as stage four except
                    // PodShocker, then loads TheCore and CoreTurret.
                    EnemyFactory.GetInstance().PreCloneEnemy("PodShooter", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("FlyingPod", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("Turret", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronCrawler", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronWalker", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("ZytronShocker", 4);
                    EnemyFactory.GetInstance().PreCloneEnemy("Bomber", 12);
                    EnemyFactory.GetInstance().LoadEnemy("TheCore");
                    EnemyFactory.GetInstance().LoadEnemy("CoreTurret");
                    

                    //big mat 2
                    pos.X = 944; pos.Y = 696; pos.Z = 0;
                    // Three material drops: Energy, Mechanical and Shard.
                    new LargeMaterial(MaterialType.Energy).Drop(ref pos);

                    pos.X = 232; pos.Y = 984; pos.Z = 0;
                    new LargeMaterial(MaterialType.Mechanical).Drop(ref pos);

                    pos.X = 736; pos.Y = 1288; pos.Z = 0;
                    new LargeMaterial(MaterialType.Shard).Drop(ref pos);

                    // Five cubes keyed by ids 21 to 25, each dropped only if its id is missing
                    // from AcquiredData.
                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(21))
                    {
                        pos.X = 1200; pos.Y = 696; pos.Z = 0;
                        new DataCube(UI.DataCubeType.SentryPod, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(22))
                    {
                        pos.X = 896; pos.Y = 888; pos.Z = 0;
                        new DataCube(UI.DataCubeType.PodShooter, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(23))
                    {
                        pos.X = 1280; pos.Y = 1484; pos.Z = 0;
                        new DataCube(UI.DataCubeType.Shocker, false).Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(24))
                    {
                        pos.X = 964; pos.Y = 1020; pos.Z = 0;
                        var cube = new DataCube(UI.DataCubeType.PrimeGuardian, true);
                        cube.Drop(ref pos);
                    }

                    if (!GameSetting.CurrentProfile.AcquiredData.Contains(25))
                    {
                        pos.X = 2024; pos.Y = 1152; pos.Z = 0;
                        new DataCube(UI.DataCubeType.SecurityCannon, false).Drop(ref pos);
                    }

                    break;
            }
        }
    }
}
