using System;
using System.Collections.Generic;
using System.Linq;
using static RenderHandler;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Not a PriorityTrigger, so InitBehaviours cannot collect it, and its priority comes from the
/// constructor. Hooks return null for "no opinion".
/// </summary>
public abstract class ItemInsertRemoveBehaviour {
    public int priority { get; }

    public ItemInsertRemoveBehaviour(int priority = 0) {
        this.priority = priority;
    }

    // Optional: Filter only behaviour for specific items
    public virtual bool? SourceFilter(GameItem source) {
        return null; // Pass through
    }

    // Optional: Filter only behaviour for specific items
    public virtual bool? TargetFilter(GameItem target) {
        return null; // Pass through
    }

    // Optional: Filter only behaviour for specific items
    public virtual bool? SourceTargetFilter(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Optional: Check if item should be hidden
    public virtual bool? MayInsert(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Check if insert can be done
    public virtual bool? CanInsert(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // By default always pass through otherwise, false is elevated to true for custom behaviour
    public virtual bool? CanInsertPassthrough(GameItem source, GameItem target) {
        return null;
    }

    // Event during action
    public virtual bool? OnInsert(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Optional: Check if item should be hidden
    public virtual bool? MayRemove(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Check if remove can be done
    public virtual bool? CanRemove(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // By default always pass through otherwise, false is elevated to true for custom behaviour
    public virtual bool? CanRemovePassthrough(GameItem source, GameItem target) {
        return null;
    }

    // Event during action
    public virtual bool? OnRemove(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual string InsertTooltip(GameItem source, GameItem target) {
        return null; // Don't show additional element
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual RichTextBuilder InsertRichTooltip(GameItem source, GameItem target) {
        return null; // Don't show additional element
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual string RemoveTooltip(GameItem source, GameItem target) {
        return null; // Don't show additional element
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual RichTextBuilder RemoveRichTooltip(GameItem source, GameItem target) {
        return null; // Don't show additional element
    }
}

/// <summary>
/// Tri-state rules for using one item on another. null means "no opinion", and the Check methods
/// below turn the three states into one bool.
/// </summary>
public abstract class ItemTargetBehaviour : PriorityTrigger {
    /// <summary>
    /// A false Filter vetoes the behaviour. A true Filter does not force a pass, because CheckMay
    /// must still be true.
    /// </summary>
    public bool CheckFilter(GameItem source, GameItem target) {
        // If pre-filter, host doesn't want to use current behaviour even if it may
        var filter = Filter(source, target);
        if (filter.HasValue && filter.Value == false) return false;

        var may = CheckMay(source, target);
        if (may) return true;

        return false;
    }

    /// <summary>
    /// MayTarget decides when it is set. Otherwise CanTarget decides, and with neither set the
    /// result is false. For example, May null and Can true gives true.
    /// </summary>
    public bool CheckMay(GameItem source, GameItem target) {
        var may = MayTarget(source, target);
        if(may.HasValue) return may.Value;

        var can = CanTarget(source, target);
        return can ?? false;
    }

    /// <summary>
    /// A false MayTarget vetoes. Otherwise CanTarget decides, falling back to MayTarget. May true
    /// with Can null gives true, and May true with Can false gives false.
    /// </summary>
    public bool CheckCan(GameItem source, GameItem target) {
        var may = MayTarget(source, target);
        if(may.HasValue && may.Value == false) return false;

        var can = CanTarget(source, target);
        if (can.HasValue) return can.Value;
        return may ?? false;
    }

    /// <summary>
    /// A false ShowTooltip hides it. The rich tooltip wins, and the plain string is used, as one
    /// line, only when the rich one is null.
    /// </summary>
    public RichTextBuilder GetTooltip(GameItem source, GameItem target) {
        var show = ShowTooltip(source, target);
        if (show.HasValue && show.Value == false) return null;

        var richTooltip = TargetRichTooltip(source, target);
        if(richTooltip == null) {
            var tooltip = TargetTooltip(source, target);
            if(tooltip != null)
                return new RichTextBuilder().AddLine(tooltip);
        }

        return richTooltip;
    }

    // Optional: Filter only behaviour for specific items
    public virtual bool? Filter(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Optional: Check if item should be hidden
    public virtual bool? MayTarget(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Check if item cannot be interacted
    public virtual bool? CanTarget(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // By default always pass through otherwise, false is elevated to true for custom behaviour
    public virtual bool? CanTargetPassthrough(GameItem source, GameItem target) {
        return null;
    }

    // Event during action
    public virtual bool? OnTarget(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual bool? ShowTooltip(GameItem source, GameItem target) {
        return null; // Pass through
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual string TargetTooltip(GameItem source, GameItem target) {
        return null; // Don't show additional element
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual RichTextBuilder TargetRichTooltip(GameItem source, GameItem target) {
        return null; // Don't show additional element
    }
}

/// <summary>
/// Same tri-state rules as ItemTargetBehaviour, applied to a single item with no target.
/// </summary>
public abstract class ItemUseBehaviour : PriorityTrigger {
    public bool CheckFilter(GameItem source) {
        // If pre-filter, host doesn't want to use current behaviour even if it may
        var filter = Filter(source);
        if (filter.HasValue && filter.Value == false) return false;

        var may = CheckMay(source);
        if (may) return true;

        return false;
    }

    public bool CheckMay(GameItem source) {
        var may = MayUse(source);
        if(may.HasValue) return may.Value;

        var can = CanUse(source);
        return can ?? false;
    }

    public bool CheckCan(GameItem source) {
        var may = MayUse(source);
        if(may.HasValue && may.Value == false) return false;

        var can = CanUse(source);
        if (can.HasValue) return can.Value;
        return may ?? false;
    }

    public RichTextBuilder GetTooltip(GameItem source) {
        var show = ShowTooltip(source);
        if (show.HasValue && show.Value == false) return null;

        var richTooltip = UseRichTooltip(source);
        if(richTooltip == null) {
            var tooltip = UseTooltip(source);
            if(tooltip != null)
                return new RichTextBuilder().AddLine(tooltip);
        }

        return richTooltip;
    }

    // Optional: Filter only behaviour for specific items
    public virtual bool? Filter(GameItem source) {
        return null; // Pass through
    }

    // Optional: Check if item should be hidden
    public virtual bool? MayUse(GameItem source) {
        return null; // Pass through
    }

    // Check if item cannot be interacted
    public virtual bool? CanUse(GameItem source) {
        return null; // Pass through
    }

    // By default always pass through otherwise, false is elevated to true for custom behaviour
    public virtual bool? CanUsePassthrough(GameItem source) {
        return null;
    }

    // Event during action
    public virtual bool? OnUse(GameItem source) {
        return null; // Pass through
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual bool? ShowTooltip(GameItem source) {
        return null; // Pass through
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual string UseTooltip(GameItem source) {
        return null; // Don't show additional element
    }

    // Optional: Show custom tooltip to display behaviour in interface
    public virtual RichTextBuilder UseRichTooltip(GameItem source) {
        return null; // Don't show additional element
    }
}

/// <summary>
/// Behaviours run from the highest priority to the lowest.
/// </summary>
public abstract class PriorityTrigger {
    public virtual int priority => 0;

    /// <summary>
    /// Creates one instance of every concrete subclass of T in this assembly, including indirect
    /// ones. Each needs a public parameterless constructor, or Activator throws out of Awake. The
    /// list is not cleared, so a second call adds duplicates.
    /// </summary>
    public static void InitBehaviours<T>(List<T> list) where T: PriorityTrigger {
        foreach(var type in System.Reflection.Assembly.GetExecutingAssembly().GetTypes().Where(t => t != null && t.IsClass).Where(t => t.IsSubclassOf(typeof(T)) && !t.IsAbstract)) {
            var behaviour = (T)Activator.CreateInstance(type);
            list.Add(behaviour);
        }

        // Sorts in descending order. List.Sort is unstable, so behaviours with equal priority have
        // no guaranteed order.
        list.Sort((i1, i2) => i2.priority.CompareTo(i1.priority));
    }
}

public class ItemBehaviourManager : MonoBehaviour {
    public static ItemBehaviourManager current { get; private set; }
    public List<ItemUseBehaviour> useBehaviourList { get; } = new List<ItemUseBehaviour>();
    public List<ItemTargetBehaviour> targetBehaviourList { get; } = new List<ItemTargetBehaviour>();

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)] void Awake() {
        current = this;

        PriorityTrigger.InitBehaviours(useBehaviourList);
        PriorityTrigger.InitBehaviours(targetBehaviourList);
    }
    /// <summary>
    /// True as soon as any applicable behaviour allows it. With no behaviours, or when all throw,
    /// the result is false.
    /// </summary>
    public bool MayUse(GameItem source) {
        foreach(var behaviour in useBehaviourList) {
            try {
                if (behaviour.CheckFilter(source)) {
                    var may = behaviour.CheckMay(source);
                    if(may) return true;
                }
            } catch(Exception) {

            }
        }

        return false;
    }

    /// <summary>
    /// Combines behaviours with OR: one yes wins. A lower-priority false cannot veto a
    /// higher-priority true, it only means that behaviour does not apply.
    /// </summary>
    public bool CanUse(GameItem source) {
        foreach(var behaviour in useBehaviourList) {
            try {
                if (behaviour.CheckFilter(source)) {
                    var can = behaviour.CheckCan(source);
                    if(can) {
                        return true;
                    }
                }
            } catch(Exception) {

            }
        }

        return false;
    }

    /// <summary>
    /// Runs OnUse on every behaviour that allows it, in priority order, not only the first. OnUse's
    /// return value is ignored, and an exception skips only that behaviour.
    /// </summary>
    public void Use(GameItem source) {
        foreach(var behaviour in useBehaviourList) {
            try {
                if (behaviour.CheckFilter(source)) {
                    var can = behaviour.CheckCan(source);
                    if(!can) {
                        continue;
                    }

                    behaviour.OnUse(source);
                }
            } catch(Exception) {

            }
        }
    }

    /// <summary>
    /// Combines the tooltips of all applicable behaviours in priority order. Later ones are added
    /// through Add on the first one returned. Returns null when none apply.
    /// </summary>
    public RichTextBuilder UseTooltip(GameItem source) {
        RichTextBuilder richTooltip = null;
        foreach(var behaviour in useBehaviourList) {
            try {
                if (behaviour.CheckFilter(source)) {
                    var tooltip = behaviour.GetTooltip(source);
                    if(tooltip == null) continue;

                    if(richTooltip == null)
                        richTooltip = tooltip;
                    else
                        richTooltip.Add(tooltip);
                }
            } catch(Exception) {

            }
        }

        return richTooltip;
    }


    /// <summary>
    /// Same OR rule as MayUse, applied to source and target.
    /// </summary>
    public bool MayTarget(GameItem source, GameItem target) {
        foreach(var behaviour in targetBehaviourList) {
            try {
                if (behaviour.CheckFilter(source, target)) {
                    var may = behaviour.CheckMay(source, target);
                    if(may) return true;
                }
            } catch(Exception) {

            }
        }

        return false;
    }

    /// <summary>
    /// Same OR rule as CanUse: one allowing behaviour is enough.
    /// </summary>
    public bool CanTarget(GameItem source, GameItem target) {
        foreach(var behaviour in targetBehaviourList) {
            try {
                if (behaviour.CheckFilter(source, target)) {
                    var can = behaviour.CheckCan(source, target);
                    if(can) {
                        return true;
                    }
                }
            } catch(Exception) {

            }
        }

        return false;
    }

    /// <summary>
    /// Like Use, every allowing behaviour's OnTarget runs, and an exception skips only that
    /// behaviour.
    /// </summary>
    public void Target(GameItem source, GameItem target) {
        foreach(var behaviour in targetBehaviourList) {
            try {
                if (behaviour.CheckFilter(source, target)) {
                    var can = behaviour.CheckCan(source, target);
                    if(!can) {
                        continue;
                    }

                    behaviour.OnTarget(source, target);
                }
            } catch(Exception) {

            }
        }
    }

    /// <summary>
    /// Like UseTooltip, this combines in priority order and returns null when no tooltip applies.
    /// </summary>
    public RichTextBuilder TargetTooltip(GameItem source, GameItem target) {
        RichTextBuilder richTooltip = null;
        foreach(var behaviour in targetBehaviourList) {
            try {
                if (behaviour.CheckFilter(source, target)) {
                    var tooltip = behaviour.GetTooltip(source, target);
                    if(tooltip == null) continue;

                    if(richTooltip == null)
                        richTooltip = tooltip;
                    else
                        richTooltip.Add(tooltip);
                }
            } catch(Exception) {

            }
        }

        return richTooltip;
    }
}
