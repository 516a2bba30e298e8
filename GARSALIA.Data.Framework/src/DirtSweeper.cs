/*
 * Recomputes dirty computable things in a building once changes have been gathered in a change
 * accumulator. SweepUpAccumulatedDirt wraps the worker, which marks the accumulator's
 * ThingsMadeDirty as dirty, queues one dirty notification, then walks AffectedThings and computes
 * each dirty computable whose inputs are already clean. Changes spawned by those computations go
 * into a work list. Handling each one dirties its dependents, runs the building's pre-sweep and a
 * fresh sweep, and can append further spawned changes. The skip list and cancellation token are
 * shared by every sweep pass of one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Framework
{
	public class DirtSweeper
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DirtSweeper");

		private readonly Building bld;
		private readonly BuildingChangeAccumulator changeAccumulator;
		private readonly CancellationTokenSource cancelSweep;
		/// <summary>
		/// Things added here are never computed by any pass of this sweeper, even when dirty.
		/// </summary>
		private readonly GarsaliaThreadSafeList<Thing> thingsToSkip = new GarsaliaThreadSafeList<Thing>();

		public DirtSweeper(Building buildingToSweep, BuildingChangeAccumulator accumulator, CancellationTokenSource cancel)
		{
			bld = buildingToSweep;
			changeAccumulator = accumulator;
			cancelSweep = cancel;
		}

		public void AddThingToSkip(Thing roadblock)
		{
			thingsToSkip.Add(roadblock);
		}

		/// <summary>
		/// A circular dependency is logged and, when swallowed, yields an empty list because the
		/// worker never returned. Cancellation is logged and always rethrown.
		/// </summary>
		public List<Thing> SweepUpAccumulatedDirt(bool swallowException = true)
		{
			List<Thing> swept = new List<Thing>();

			try
			{
				swept = SweepUpAccumulatedDirtWorker();
			}
			catch (CircularDependencyException circularException)
			{
				string circularName = "";

				if (circularException.CircularThing != null)
				{
					circularName = circularException.CircularThing.ToString();
				}

				logger.Error("Circular dependency caught while sweeping on: " + circularName);

				if (!swallowException)
				{
					throw;
				}
			}
			catch (OperationCanceledException)
			{
				logger.Info("DIRT SWEEP CANCELLED!");
				throw;
			}

			return swept;
		}

		private List<Thing> SweepUpAccumulatedDirtWorker()
		{
			List<Thing> swept = new List<Thing>();

			// An empty accumulator marks nothing dirty and queues no notification.
			if (!changeAccumulator.AffectedThings.Any())
			{
				return swept;
			}

			MakeAccumulatorItemsDirty(changeAccumulator);

			List<SpawnedChange> spawnedChanges = new List<SpawnedChange>();
			swept = SweepUpTheDirt(changeAccumulator.AffectedThings, spawnedChanges);

			List<Thing> spawnedSwept = AddressSpawnedChanges(spawnedChanges);
			swept.AddRange(spawnedSwept);

			// Distinct because a thing can be swept both directly and through a spawned change, or
			// be listed as a computed dependent more than once.
			return swept.Distinct().ToList();
		}

		private void MakeAccumulatorItemsDirty(BuildingChangeAccumulator accumulator)
		{
			List<IDirtManagement> newlyDirty = new List<IDirtManagement>();

			// Distinct so a duplicate entry is flagged and notified once; things already dirty are
			// not notified again.
			foreach (IDirtManagement dm in accumulator.ThingsMadeDirty.Distinct())
			{
				if (!dm.Dirty)
				{
					dm.Dirty = true;
					newlyDirty.Add(dm);
				}
			}

			if (newlyDirty.Any())
			{
				// Things in the building's NotificationsToBlock are still marked dirty but left
				// out of the notification.
				IEnumerable<IDirtManagement> toNotify = newlyDirty.Except(bld.NotificationsToBlock.OfType<IDirtManagement>());
				bld.AddComputationToNotificationQueue(new NotificationDirty(toNotify, true));
			}
		}

		private List<Thing> SweepUpTheDirt(GarsaliaThreadSafeList<Thing> mightBeAffected, List<SpawnedChange> spawnedChanges)
		{
			bld.SetAffectedThingsBeingSwept(mightBeAffected);

			List<Thing> swept = new List<Thing>();

			// A single forward pass: a thing is computed only if its inputs are clean when it is
			// reached, so a dependent listed before its input stays dirty after this pass.
			for (int index = 0; index < mightBeAffected.Count; index++)
			{
				Thing thing = mightBeAffected[index];

				// Checked before each thing, so a cancel stops the pass between computations and
				// surfaces as OperationCanceledException.
				cancelSweep?.Token.ThrowIfCancellationRequested();

				if (thing is IComputable computable && computable.Dirty && !thingsToSkip.Contains(thing) &&
					thing.GetParent() != null && computable.AreInputsClean())
				{
					if (thing.GetParent() != null)
					{
						// Non-freezable things always compute; frozen ones skip Compute but are
						// still reported as swept, with activelyComputed false.
						bool activelyComputed = !(computable is IFreezable freezable) || freezable.ActivelyComputed;

						if (activelyComputed)
						{
							computable.Compute(spawnedChanges, cancelSweep);
						}

						// The thing's prescribed output toys plus the thing itself.
						List<Thing> computed = computable.GetComputedDependents();
						computed.Add(thing);
						swept.AddRange(computed);

						bld.OnIComputableComputed(computed, activelyComputed);
					}
					else
					{
						logger.Warn(" * * * disconnected thing attempted to recompute: " + thing.GetToy().Name);
					}
				}
			}

			return swept;
		}

		public List<Thing> AddressSpawnedChanges(List<SpawnedChange> spawnedChanges)
		{
			List<Thing> swept = new List<Thing>();
			// Copied so appended changes don't alter the caller's list; Count is re-read each
			// loop, so appended changes are handled in this same loop until none are spawned.
			List<SpawnedChange> changesToAddress = spawnedChanges.ToList();

			for (int index = 0; index < changesToAddress.Count; index++)
			{
				SpawnedChange change = changesToAddress[index];

				// Notification-only changes are reported as swept but never dirty or recompute
				// anything.
				if (change.notificationOnly)
				{
					swept.Add(change.changedToy);
					continue;
				}

				GarsaliaThreadSafeList<Thing> affected = new GarsaliaThreadSafeList<Thing> { change.changedToy.GetToy() };
				List<Thing> dependents = change.changedToy.GetEveryoneWhoMightDependOnMe();
				affected.AddRangeHalfThreadSafe(dependents);

				// Blocked toys are taken out so this change neither dirties nor recomputes them.
				foreach (Toy blocked in change.blockedToys)
				{
					affected.RemoveAll(blocked);
				}

				BuildingChangeAccumulator accumulator = new BuildingChangeAccumulator { AffectedThings = affected };
				bld.SetAffectedItemsDirty(change.changedToy, accumulator, change.blockedToys);

				List<SpawnedChange> preSweepSpawned = new List<SpawnedChange>();
				List<Thing> preSwept = bld.PreSweepSpawnedChanges(change, affected, preSweepSpawned);
				swept.AddRange(preSwept);

				if (preSweepSpawned.Any())
				{
					foreach (SpawnedChange spawned in preSweepSpawned)
					{
						// Child changes inherit this change's blocked toys, so a block carries
						// down the whole chain.
						spawned.blockedToys.AddRange(change.blockedToys);
					}

					logger.Warn(string.Format("Spawned changes pre-sweep spawned more changes.... added {0} to loop", preSweepSpawned.Count));
					changesToAddress.AddRange(preSweepSpawned);
				}

				List<SpawnedChange> sweepSpawned = new List<SpawnedChange>();
				List<Thing> sweptHere = SweepUpTheDirt(affected, sweepSpawned);
				swept.AddRange(sweptHere);

				if (sweepSpawned.Any())
				{
					foreach (SpawnedChange spawned in sweepSpawned)
					{
						spawned.blockedToys.AddRange(change.blockedToys);
					}

					logger.Warn(string.Format("Spawned changes spawned more changes.... added {0} to loop", sweepSpawned.Count));
					changesToAddress.AddRange(sweepSpawned);
				}

				swept.Add(change.changedToy);

				// The finished event is queued unless the building blocks notifications for this
				// toy.
				if (!bld.NotificationsToBlock.Contains(change.changedToy))
				{
					bld.AddComputationToChangeQueue(new BuildingComputationsFinished(change.changedToy));
				}
			}

			return swept;
		}
	}
}
