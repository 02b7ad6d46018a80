/*
 * Rocket is a pawn that flies one speed step each time its turn begins. It veers onto an enemy car
 * found near the landing point, and it leaves the board when the target field does not exist. Its
 * facing goes to RocketView, and the frame chosen there also sets where the trail particles sit.
 * Trail particles and engine sound run between OnMoveBegin and OnMoveFinish.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Rocket : MovablePawn
{

    public BoardPosition InStartTarget = new BoardPosition(-1, -1);

    private SpriteRenderer rend;
    public float Damage;
    public Car Launcher;

    [HideInInspector]
    public RocketView view;

    public GameObject trailParticleSystem;

    private AudioSource myEngineAudioSource;// for controllling volume of engines

    private List<ParticleSystem> trailParticleSystems = new List<ParticleSystem>();

    void Awake()
    {
        type = Type.Rocket;
    }

    public override void OnStart()
    {
        base.OnStart();

        myEngineAudioSource = this.GetComponent<AudioSource>();

        trailParticleSystems.Clear();
        // Gathers the trail object's own ParticleSystem plus those of its children, inactive ones
        // included, so move start and finish can resume or freeze all of them.
        trailParticleSystems.Add(trailParticleSystem.GetComponent<ParticleSystem>());
        trailParticleSystems.AddRange(trailParticleSystem.GetComponentsInChildren<ParticleSystem>(true));
    }

    private void FindView()
    {
        if (view)
        {
            return;
        }
        view = this.GetComponentInChildren<RocketView>();
    }

    public override void UpdateView(BoardPosition target)
    {
        base.UpdateView(target);
        FindView();

        float angle = 0;
        // With no target, facing comes from the current speed. Otherwise it points from
        // boardPosition toward target. Both are measured against the (1,0) direction.
        if (target == BoardPosition.zero)
        {
            angle = this.GetCurrentSpeed().GetEuler(new BoardPosition(1, 0));
        }
        else
        {
            angle = (target - boardPosition).GetEuler(new BoardPosition(1, 0));
        }

        view.Angle = angle;

        // Setting Angle recomputes CurrentFrame at once, so this frame matches the new facing. The
        // trail moves to the first child of that frame's marker object.
        int viewFrame = view.CurrentFrame;
        CarHeavyViewSetParticlesPos sp = game.mcb.rocketParticlePos;
        sp.Check();

        trailParticleSystem.transform.localPosition = sp.framesObjects[viewFrame].transform.GetChild(0).localPosition;

    }

    public override void OnMyTurnBegins() // animation move call
    {
        base.OnMyTurnBegins();

        // If an enemy car is found, the rocket heads for that car's field instead of its straight
        // step. A missing field means it is removed from the board.
        BoardPosition target = boardPosition + GetCurrentSpeed();
        Car targetCar = FindTarget(boardPosition + GetCurrentSpeed());
        if (targetCar != null)
        {
            target = targetCar.boardPosition;
        }

        if (board.FieldExist(target))
        {
            MoveNetData mnd = new MoveNetData(MoveNetData.Type.Move, this, target, null);
            game.OnPlayerMove(mnd, false);
        }
        else
        {
            board.RemovePawn(this);
        }
    }

    public override void OnMoveBegin(PawnMoveData pmd)
    {
        foreach (ParticleSystem ps in trailParticleSystems)
        {
            var main = ps.main;
            main.simulationSpeed = 1;
        }
        MCMusicManager.Play(myEngineAudioSource, 1);
    }

    public override void OnMoveFinish(PawnMoveData pmd)
    {
        foreach (ParticleSystem ps in trailParticleSystems)
        {
            var main = ps.main;
            // Speed 0 freezes the trail particles in place rather than clearing them, until the
            // next move sets it back to 1.
            main.simulationSpeed = 0;
        }
        if (myEngineAudioSource)
        {
            myEngineAudioSource.Stop();
        }
    }

    /// <summary>
    /// Scans the 3x3 fields around nextBasePos, e.g. (5,5) checks x and y from 4 to 6, and takes
    /// the pawn FindFirstPawnOnRoad reports for each. It keeps the enemy car nearest the rocket's
    /// current position. On a tie the earlier find stays, and null means none was found.
    /// </summary>
    public Car FindTarget(BoardPosition nextBasePos)
    {
        Car closestCar = null;
        float minDistance = -1;
        for (int fieldX = (int)nextBasePos.x - 1; fieldX <= nextBasePos.x + 1; fieldX++)
        {
            for (int fieldY = (int)nextBasePos.y - 1; fieldY <= nextBasePos.y + 1; fieldY++)
            {
                if (board.FieldExist(fieldX, fieldY))
                {
                    BoardPosition t = new BoardPosition(fieldX, fieldY);
                    Pawn p = board.FindFirstPawnOnRoad(this, t, true);

                    if (p && p.Is(Pawn.Type.Car) && this.IsEnemy((Car)p))
                    {
                        Car carOnField = (Car)p;
                        float distance = (boardPosition - carOnField.boardPosition).LengthCartesian;

                        if (minDistance < 0 || distance < minDistance)
                        {
                            closestCar = carOnField;
                            minDistance = distance;
                        }
                    }
                }
            }
        }

        return closestCar;
    }

    public override void ExplosionOn(bool fromRam = false)
    {
        this.view.gameObject.SetActive(false);

        GameObject explosion = Instantiate(game.mcb.CarExplosionParticles);
        explosion.transform.position = this.transform.position;

        DestroyObject(explosion, 5.0f);

        MCMusicManager.PlayOneShot(explosion.GetComponent<AudioSource>(), board.GetMCBase().AudioSourceExplosionRocket);

    }

}
