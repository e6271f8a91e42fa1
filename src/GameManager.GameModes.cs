/*
 * Server-side match-mode logic, plus helpers that draw banners on the GUI. SetGameModeInt changes
 * the mode, sets its timer and announces it. UpdateGameModes, called once per frame, counts down
 * those timers for the timed modes on the server. When a timer runs out, it calls ExplodeTimeBomb
 * or PulseLiveBall, or flips the gold-rush flag. RandomBallAfterGoal, AddOneExtraBall and
 * SetBallCountClient all work on the shared ballObject, extraBalls, currentBallIndex and modeTimer
 * state, rebuilding the balls with DodawanePilkiHeadGoal.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using System.Linq;

public partial class GameManager : MonoBehaviour
    {
        /// <summary>
        /// A client only forwards the request to the server as a chat RPC carrying the index behind
        /// a "__GAME_MODE__" prefix, then returns without setting a timer or announcing. The server
        /// tells the other peers through the "R" RPC, then sets the mode timer and posts the
        /// announcement. A peer that is neither client nor server skips both RPCs but still runs
        /// the announcement. Any index outside 1–11 falls through to the last branch, with a timer
        /// of 0.
        /// </summary>
        public virtual void SetGameModeInt(int index) {
            currentGameMode = index;
            isGoldRushActive = false;
            if (Network.isClient) {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("AddToChatAtServer", RPCMode.Server, new object[] { "__GAME_MODE__" + index, false, Network.player });
                return;
            } else if (Network.isServer && NetworkManager.instance != null) {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("R", RPCMode.Others, new object[] { index.ToString(), "__GAME_MODE__", false });
            }

            if (index == 1) {
                modeTimer = 15f;
                AddCommandToChatAtServer("^1[MOD] ^0Tykająca Bomba (15s)!");
            } else if (index == 2) {
                modeTimer = 10f;
                AddCommandToChatAtServer("^5[MOD] ^0Gorączka Złota włączona! Czekaj na okno x2!");
            } else if (index == 3) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^6[MOD] ^0Losowa piłka — nowa piłka po każdym golu!");
            } else if (index == 4) {
                modeTimer = 3f;
                AddCommandToChatAtServer("^3[MOD] ^0Żywa piłka — piłka sama podskakuje w trakcie gry!");
            } else if (index == 5) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^2[MOD] ^0Podwójny skok włączony!");
            } else if (index == 6) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^2[MOD] ^0Nieskończone skoki włączone!");
            } else if (index == 7) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^1[MOD] ^0Podłoga to Lawa! Nie stój w miejscu!");
            } else if (index == 8) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^5[MOD] ^0Tryb Upo! Utrudnione sterowanie i praktycznie brak skoku");
            } else if (index == 9) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^3[MOD] ^0Piłka Magnez! Trzymaj strzał, aby przyciągać piłkę!");
            } else if (index == 10) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^6[MOD] ^0Losowy kierunek wykopu!");
            } else if (index == 11) {
                modeTimer = 0f;
                AddCommandToChatAtServer("^2[MOD] ^0Powietrzne Gole! Strzały po ziemi odbijają się od linii bramki!");
            } else {
                modeTimer = 0f;
                AddCommandToChatAtServer("^2[MOD] ^0Tryb Classic!");
            }
        }

        /// <summary>
        /// Maps currentGameMode to a display name using the same numbering as SetGameModeInt; any
        /// value not listed returns the last name.
        /// </summary>
        public virtual string GetCurrentModeName() {
            if (currentGameMode == 1) return "Tykająca Bomba";
            if (currentGameMode == 2) return "Gorączka Złota";
            if (currentGameMode == 3) return "Losowa piłka";
            if (currentGameMode == 4) return "Żywa piłka";
            if (currentGameMode == 5) return "Podwójny skok";
            if (currentGameMode == 6) return "Nieskończone skoki";
            if (currentGameMode == 7) return "";
            if (currentGameMode == 8) return "Tryb Upo";
            if (currentGameMode == 9) return "Piłka Magnez";
            if (currentGameMode == 10) return "Losowy wykop";
            if (currentGameMode == 11) return "";
            return "Klasyczny";
        }

        public virtual void UpdateGameModes() {
            // The notice timer counts down on every peer before the client and missing-ball early
            // return, so the post-gold-rush notice expires on clients too.
            if (goldRushNoticeTimer > 0) goldRushNoticeTimer -= Time.deltaTime;
            if (Network.isClient || ballObject == null) return;

            // Modes 0 and 3 have no per-frame timer, so nothing below runs for them.
            if (currentGameMode == 0 || currentGameMode == 3) return;
            // Timers only advance during live play, not in warmup, while the ball waits at the
            // centre, or after a goal.
            bool isLiveRound = !isWarmup && !isAtCenter && !isAfterGoal;

            if (currentGameMode == 1 && isLiveRound) {
                modeTimer -= Time.deltaTime;
                // CeilToInt turns the remaining time into a whole second; for example, 2.4 becomes
                // 3. The lastReportedSec check means each of 3, 2 and 1 is announced once, not
                // every frame.
                int currentSec = Mathf.CeilToInt(modeTimer);
                if (currentSec <= 3 && currentSec > 0 && currentSec != lastReportedSec) {
                    AddCommandToChatAtServer("^1BOMBA WYBUCHNIE ZA: " + currentSec + "!");
                    lastReportedSec = currentSec;
                }
                if (modeTimer <= 0f) ExplodeTimeBomb();
            }

            if (currentGameMode == 2 && isLiveRound) {
                modeTimer -= Time.deltaTime;
                // Gold rush alternates between two phases. The first wait lasts 10 s, set in
                // SetGameModeInt. The active window then lasts 10 s. When it ends, a 2.5 s notice
                // starts and the next wait is drawn at random from 20–45 s.
                if (!isGoldRushActive && modeTimer <= 0f) {
                    isGoldRushActive = true;
                    modeTimer = 10f;
                } else if (isGoldRushActive && modeTimer <= 0f) {
                    isGoldRushActive = false;
                    goldRushNoticeTimer = 2.5f;
                    modeTimer = Random.Range(20f, 45f);
                }
            }

            // The first pulse comes 3 s after the mode starts; later pulses come every 2.5–4 s.
            if (currentGameMode == 4 && isLiveRound) {
                modeTimer -= Time.deltaTime;
                if (modeTimer <= 0f) {
                    PulseLiveBall();
                    modeTimer = Random.Range(2.5f, 4f);
                }
            }
        }

        public virtual void ExplodeTimeBomb() {
            AddCommandToChatAtServer("^1BOOOOOOM!!!");
            // The point goes to the team opposite the last toucher.
            if (lastTouchRed) {
                AddCommandToChatAtServer("^4Bomba wybuchła! Ostatni dotknął Czerwony - Punkt dla Niebieskich!");
                StartCoroutine(OnGoalScored(Team.Blue));
            } else {
                AddCommandToChatAtServer("^1Bomba wybuchła! Ostatni dotknął Niebieski - Punkt dla Czerwonych!");
                StartCoroutine(OnGoalScored(Team.Red));
            }
            if (ballObject != null) {
                // A ballHeight of zero or below falls back to a spawn height of 2.
                float spawnH = StaticVariables.ballHeight > 0f ? StaticVariables.ballHeight : 2f;
                ballObject.transform.position = new Vector3(0f, spawnH, 0f);
                Rigidbody rb = ballObject.GetComponent<Rigidbody>();
                if (rb != null) { rb.velocity = Vector3.zero; rb.angularVelocity = Vector3.zero; }
            }
            SyncScores();
            // Setting isAtCenter makes isLiveRound false, which pauses the countdown until play
            // resumes. The bomb then restarts from a full 15 s.
            isAtCenter = true;
            modeTimer = 15f;
        }

        public virtual void AddOneExtraBall() {
            // Puck-type balls spawn at the puck height and get a different physics setup below.
            bool isHockeyLikeBall = currentBallIndex >= 0 &&
                (StaticVariables.balls[currentBallIndex] == "Puck" || StaticVariables.balls[currentBallIndex] == "Fire Puck");
            float extraSpawnH = isHockeyLikeBall ? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;
            // Extra balls spawn at a random point within ±6 on x and ±4 on z around the origin.
            Vector3 randomPos = new Vector3(
                Random.Range(-6f, 6f),
                extraSpawnH,
                Random.Range(-4f, 4f)
            );

            GameObject newBall = DodawanePilkiHeadGoal(currentBallIndex, randomPos);
            if (newBall != null) {
                // The name is built before Add, so the suffix equals the ball's 0-based index in
                // extraBalls.
                newBall.name = "ExtraBall_" + extraBalls.Count;
                extraBalls.Add(newBall);
                if (AudioManager.instance != null && AudioManager.instance.soundTeleport != null) {
                    AudioManager.instance.PlaySound(AudioManager.instance.soundTeleport, randomPos, 1.0f);
                }
                if (isHockeyLikeBall) {
                    // Pucks have any ConstantForce component removed.
                    ConstantForce liftForceCF = newBall.GetComponent<ConstantForce>();
                    if (liftForceCF != null) Destroy(liftForceCF);
                }

                Rigidbody rb = newBall.GetComponent<Rigidbody>();
                if (rb != null) {
                    rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    // Every extra ball has its vertical position frozen. Pucks also have their X
                    // and Z rotation frozen and their centre of mass set to zero.
                    rb.constraints |= RigidbodyConstraints.FreezePositionY;
                    if (isHockeyLikeBall) {
                        rb.constraints |= RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                        rb.centerOfMass = Vector3.zero;
                    }
                }

                // On a client, the new ball loses its NetworkView and has its trigger colliders
                // disabled.
                if (Network.isClient) {
                    NetworkView nv = newBall.GetComponent<NetworkView>();
                    if (nv != null) Destroy(nv);
                    Collider[] cols = newBall.GetComponentsInChildren<Collider>();
                    for (int i = 0; i < cols.Length; i++) if (cols[i].isTrigger) cols[i].enabled = false;
                }

                if (newBall.GetComponent<ExtraBallGoalDetector>() == null) {
                    newBall.AddComponent<ExtraBallGoalDetector>();
                }
            }
        }

        public virtual void RemoveOneExtraBall() {
            // Removes the most recently added ball first; an empty list does nothing.
            int lastIdx = extraBalls.Count - 1;
            if (lastIdx >= 0) {
                GameObject tb = extraBalls[lastIdx];
                if (tb != null) Destroy(tb);
                extraBalls.RemoveAt(lastIdx);
            }
        }

        public virtual void RandomBallAfterGoal() {
            if (!Network.isServer) return;
            // A list of one ball or none is treated as nothing to choose from.
            if (StaticVariables.balls == null || StaticVariables.balls.Length <= 1) {
                AddCommandToChatAtServer("^1[LOSOWA PIŁKA] Brak piłek w liście!");
                return;
            }

            int ballCount = StaticVariables.balls.Length;
            int prev = currentBallIndex;
            int next = prev;
            // Makes up to 20 draws to get an index different from the current one. For example,
            // with 4 balls and a current index of 2, any draw of 0, 1 or 3 ends the loop. If all
            // 20 draws repeat the current index, it is kept.
            for (int attempt = 0; attempt < 20; attempt++) {
                next = Random.Range(0, ballCount);
                if (next != prev) break;
            }
            currentBallIndex = next;

            float spawnH = StaticVariables.ballHeight > 0f ? StaticVariables.ballHeight : 2f;
            Vector3 mainPos = new Vector3(0f, spawnH, 0f);
            Vector3 mainVel = Vector3.zero;
            Vector3 mainAngVel = Vector3.zero;
            bool hadMain = false;

            // The old main ball's position and velocities are saved before it is destroyed, so the
            // replacement picks up where it was, only at spawn height.
            if (ballObject != null) {
                mainPos = ballObject.transform.position;
                mainPos.y = spawnH;
                Rigidbody mainRb = ballObject.GetComponent<Rigidbody>();
                if (mainRb != null) {
                    mainVel = mainRb.velocity;
                    mainAngVel = mainRb.angularVelocity;
                    hadMain = true;
                }
                Destroy(ballObject);
                ballObject = null;
            }

            GameObject newMain = DodawanePilkiHeadGoal(next, mainPos);
            if (newMain != null) {
                ballObject = newMain;
                newMain.name = "Ball";
                Rigidbody nrb = newMain.GetComponent<Rigidbody>();
                if (nrb != null && hadMain) {
                    nrb.velocity = mainVel;
                    nrb.angularVelocity = mainAngVel;
                }
            }

            // Each extra ball is replaced in its own slot with the new type, keeping its position
            // and velocities. A null slot is rebuilt at the main ball's position with no velocity.
            // If spawning fails, the old reference stays in the slot.
            if (extraBalls != null) {
                for (int i = 0; i < extraBalls.Count; i++) {
                    GameObject old = extraBalls[i];
                    Vector3 pos = mainPos;
                    Vector3 vel = Vector3.zero;
                    Vector3 ang = Vector3.zero;
                    bool hadOld = false;
                    if (old != null) {
                        pos = old.transform.position;
                        pos.y = spawnH;
                        Rigidbody orb = old.GetComponent<Rigidbody>();
                        if (orb != null) {
                            vel = orb.velocity;
                            ang = orb.angularVelocity;
                            hadOld = true;
                        }
                        Destroy(old);
                    }

                    GameObject newExtra = DodawanePilkiHeadGoal(next, pos);
                    if (newExtra != null) {
                        newExtra.name = "ExtraBall_" + i;
                        Rigidbody erb = newExtra.GetComponent<Rigidbody>();
                        if (erb != null && hadOld) {
                            erb.velocity = vel;
                            erb.angularVelocity = ang;
                        }
                        extraBalls[i] = newExtra;
                    }
                }
            }

            string ballName = StaticVariables.balls[next];
            AddCommandToChatAtServer(" → ^1" + ballName);
        }

        public virtual void PulseLiveBall() {
            if (ballObject == null) return;

            // The vertical part is kept small and positive, so the pulse mostly pushes the ball
            // sideways with a slight lift.
            Vector3 dir = new Vector3(
                Random.Range(-1f, 1f),
                Random.Range(0.05f, 0.25f),
                Random.Range(-1f, 1f)
            );
            // Guards Normalize against a near-zero vector by falling back to a fixed direction.
            if (dir.sqrMagnitude < 0.01f) dir = Vector3.right;
            dir.Normalize();

            // VelocityChange ignores mass, so the main ball's speed changes by 8–16 units per
            // second whatever it weighs. Extra balls get 6–14.
            float power = Random.Range(8f, 16f);
            Vector3 impulse = dir * power;

            ApplyLivePulseToBall(ballObject, impulse);

            if (extraBalls != null) {
                for (int i = 0; i < extraBalls.Count; i++) {
                    if (extraBalls[i] == null) continue;
                    Vector3 extraDir = new Vector3(
                        Random.Range(-1f, 1f),
                        Random.Range(0.05f, 0.2f),
                        Random.Range(-1f, 1f)
                    ).normalized;
                    ApplyLivePulseToBall(extraBalls[i], extraDir * Random.Range(6f, 14f));
                }
            }
        }

        private void ApplyLivePulseToBall(GameObject go, Vector3 impulse) {
            if (go == null) return;
            Rigidbody rb = go.GetComponent<Rigidbody>();
            // A non-kinematic body gets the velocity change plus a random spin of up to 5.
            // Otherwise the object is moved directly by 2% of the impulse; for example, a 10-unit
            // impulse moves it 0.2 units.
            if (rb != null && !rb.isKinematic) {
                rb.AddForce(impulse, ForceMode.VelocityChange);
                rb.AddTorque(Random.insideUnitSphere * 5f, ForceMode.VelocityChange);
            } else {
                go.transform.position += impulse * 0.02f;
            }
        }

        public void SetBallCountClient(int targetCount) {
            if (extraBalls == null) extraBalls = new List<GameObject>();
            // The target counts the main ball, so it is clamped to 1–3 and up to two extra balls
            // remain. For example, a target of 5 becomes 3, which keeps 2 extras.
            maxActiveBalls = Mathf.Clamp(targetCount, 1, 3);

            while (extraBalls.Count > maxActiveBalls - 1) {
                RemoveOneExtraBall();
            }
            // Extra balls are added only while a main ball exists.
            while (extraBalls.Count < maxActiveBalls - 1 && ballObject != null) {
                int countBefore = extraBalls.Count;
                AddOneExtraBall();
                if (extraBalls.Count == countBefore) break;
            }
        }

        /// <summary>
        /// Sets the mode state without RPCs or announcements, with a timer of 0.
        /// </summary>
        public virtual void ApplyGameModeLocally(int index) {
            currentGameMode = index;
            isGoldRushActive = false;
            modeTimer = 0f;
        }

        public virtual void ApplyBallCountLocally(int count) {
            SetBallCountClient(count);
        }

        private void DrawPlayerNameBanner(Rect rect, Color accent, int style) {
            // Styles outside 0–20 are clamped to the nearest end before drawing.
            style = Mathf.Clamp(style, 0, 20);
            DrawBannerStylePattern(rect, accent, style);
        }

        private void DrawMenuPlayerRowBanner(Rect rect, Color accent, int style) {
        }

        private static void DrawBannerBar(Rect rect, Color color) {
            // Tints the white texture with the given colour, then restores GUI.color so later GUI
            // drawing is not tinted.
            Color old = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = old;
        }

        private static void DrawBannerFrame(Rect rect, Color color, float thickness) {
            // Draws four bars inside the rect's edges: top, bottom, left and right. The corners
            // overlap. For example, a 100×20 rect with a thickness of 2 leaves a 96×16 interior.
            DrawBannerBar(new Rect(rect.x, rect.y, rect.width, thickness), color);
            DrawBannerBar(new Rect(rect.x, rect.yMax - thickness, rect.width, thickness), color);
            DrawBannerBar(new Rect(rect.x, rect.y, thickness, rect.height), color);
            DrawBannerBar(new Rect(rect.xMax - thickness, rect.y, thickness, rect.height), color);
        }
    }
