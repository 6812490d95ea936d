/*
 * Owns every barter and runs the nightly exchange. Standard barters are always evaluated, while a
 * promotional barter runs only when its identifier is in activePromotionalBarterIds. That list and
 * the unlock flag are what ES3 saves, and Init rebuilds the barter objects themselves. Nothing
 * trades until Reset has restored the counters. HandleExchange then queues rewards in itemsBuffer,
 * and TransferBuffer moves them into the trashcan.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExchangeManager
{
    [ES3NonSerializable]
    public List<ExchangeBarter> activeBarter;
    [ES3NonSerializable]
    public List<ExchangeBarter> promotionalBarter;
    [ES3Serializable]
    public List<string> activePromotionalBarterIds;
    [ES3Serializable]
    public bool isExchangeUnlocked;
    [ES3NonSerializable]
    public List<GameItem> itemsBuffer;

    public ExchangeManager()
    {
        // Created here and not in Init, so running Init again rebuilds the barters without
        // dropping queued rewards or the promotional selection.
        itemsBuffer = new List<GameItem>();
        activePromotionalBarterIds = new List<string>();
        Init();
    }

    public void Init()
    {
        activeBarter = new List<ExchangeBarter>();
        activeBarter.Add(ExchangeList.FilterBarter());
        activeBarter.Add(ExchangeList.ModuleBarter());
        activeBarter.Add(ExchangeList.DreamDustBarter());
        activeBarter.Add(ExchangeList.CommandKeycardBarter());
        activeBarter.Add(ExchangeList.PoisonBarter());
        activeBarter.Add(ExchangeList.BulletBarter());
        activeBarter.Add(ExchangeList.SmugglerBarter());

        promotionalBarter = new List<ExchangeBarter>();
        promotionalBarter.Add(ExchangeList.ImprovedDreamDustBarter());
        promotionalBarter.Add(ExchangeList.SecCrateBarter());
        promotionalBarter.Add(ExchangeList.MedCrateBarter());
        promotionalBarter.Add(ExchangeList.EngCrateBarter());
        promotionalBarter.Add(ExchangeList.SeedBarter());
        promotionalBarter.Add(ExchangeList.BMRepBarter());
        promotionalBarter.Add(ExchangeList.ImmunivaxBarter());
    }

    public void HandleExchange()
    {
        Debug.Log("HandlingExchange");
        var exchangeCounter = 0;
        var allExchangesInAct = new List<ExchangeBarter>();
        allExchangesInAct.AddRange(activeBarter);
        foreach (var barter in promotionalBarter)
        {
            if (activePromotionalBarterIds.Contains(barter.identifier))
            {
                allExchangesInAct.Add(barter);
            }
        }

        // Sorted by descending priority. Accepted barters destroy their items, so higher priority
        // wins items that several barters want. List.Sort is unstable, so the order among equal
        // priorities is not fixed.
        allExchangesInAct.Sort((x, y) => y.priority.CompareTo(x.priority));
        foreach (var barter in allExchangesInAct)
        {
            if (barter.CanAccept())
            {
                exchangeCounter++;
                barter.Accept();
                // Each accepted barter adds the same 75 to the progress of the faction returned by
                // StoreReputation.GetBMFaction().
                StoreReputation.GetBMFaction().ModProgressReputation(75);
            }
        }
        Debug.Log(exchangeCounter.ToString() + " barter(s) accepted");
    }

    public void Reset()
    {
        foreach (var barter in activeBarter)
        {
            barter.Reset();
        }
        // Promotional counters are restored too, whether or not those barters are currently
        // selected.
        foreach (var barter in promotionalBarter)
        {
            barter.Reset();
        }
    }

    public void TransferBuffer()
    {
        foreach (var item in itemsBuffer)
        {
            GraphUtils.TryAcceptAllOrDestroy(EmporiumEntry.Instance.trashcan, item, "exchange delivery, trashcan full");
        }
        // Cleared after the loop instead of inside it, since changing the list during foreach
        // would throw.
        itemsBuffer.Clear();
    }

    public void ResetPromotional()
    {
        activePromotionalBarterIds.Clear(); // Очищаем список предыдущих промо-меток

        if (promotionalBarter.Count == 0)
            return; // Если список пуст, выходим

        // Генерируем 3 случайные позиции в рандомном порядке
        int[] newIndex = Enumerable.Range(0, promotionalBarter.Count)
                                   .OrderBy(_ => RNG.random.Next()) // Перемешиваем случайно
                                   .Take(3) // Берем только 3 элемента
                                   .ToArray();

        // Shuffling the indexes and taking 3 gives up to three distinct barters. With the seven
        // from Init, three are chosen.
        foreach (int index in newIndex)
        {
            var barter = promotionalBarter[index];
            activePromotionalBarterIds.Add(barter.identifier); // Добавляем идентификатор нового случайного заказа
        }

        // The night log is notified only once the exchange is unlocked, but the selection changes
        // either way.
        if(PlayerStore.Instance.exchangeManager.isExchangeUnlocked)
            NightLog.AddNewPromotionalOffer();
    }
}
