/*
 * Maps string keys to parameterless actions that StoreEvent runs by id, so a saved event refers to
 * behavior through strings rather than delegates. Keys ending in OnActive start store requests
 * when an event activates. Keys ending in the ADD_CLIENT_ACTION suffix create one or more clients,
 * stamp each with a matching eventSourceId, and add them to the store's client manager. The prefix
 * of each add-client key must equal an event identifier, because InitNormalEvent builds the lookup
 * key by appending the suffix to identifier. The dictionary is static and shared by every event.
 */
using System;
using System.Collections.Generic;

public class StoreEventActionDict
{
    /// <summary>
    /// Keys are case sensitive and must be unique, because a duplicate key in this collection
    /// initializer throws when the class is first used.
    /// </summary>
    public static Dictionary<string, Action> actions = new Dictionary<string, Action>()
    {
        {
            "medicalSuppliesShortageOnActive", () =>
            {
                // Starts one shortage request per area. If these calls append to
                // PlayerStore.Instance.storeRequests, OnEventActive tags the new entries with the
                // event's identifier.
                StoreRequest.ActivateRequest(StoreRequestList.MedShortageLL(), false);
                StoreRequest.ActivateRequest(StoreRequestList.MedShortageUL(), false);
                StoreRequest.ActivateRequest(StoreRequestList.MedShortageBM(), false);
            }
        },
        {
            "construction_projectOnActive", () =>
            {
                StoreRequest.ActivateRequest(StoreRequestList.LLConstruction(), false);
                StoreRequest.ActivateRequest(StoreRequestList.BMConstruction(), false);
            }
        },
        {
            "meteorShowerOnActive", () =>
            {

                StoreRequest.ActivateRequest(StoreRequestList.MeteorLL(), false);
                StoreRequest.ActivateRequest(StoreRequestList.MeteorUL(), false);
            }
        },
        {
            "evidenceLockerBreakInOnActive", () =>
            {

                StoreRequest.ActivateRequest(StoreRequestList.SecEvidence(),false);
                StoreRequest.ActivateRequest(StoreRequestList.BMEvidence(),false);
            }
        },
        {
            "SecurityBudgetCutOnActive", () =>
            {

            // Resets inspection state in the client manager instead of starting requests.
            PlayerStore.Instance.storeClientManager.ResetInspection();
            }
        },
        {
            "badNutrifruitHarvestOnActive", () =>
            {

              StoreRequest.ActivateRequest(StoreRequestList.LLSoupKitchen(),false);
            }
        },
        {
            "evidenceLockerBreakInaddClientAction", () =>
            {
                // eventSourceId repeats the key's prefix, which links the client back to the event
                // that produced it.
                StoreClient storeClient = StoreClientUniqueList.UniqueEvidenceSeller();
                storeClient.eventSourceId = "evidenceLockerBreakIn";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "badNutrifruitHarvestaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateFoodBuyerClient();
                storeClient.eventSourceId = "badNutrifruitHarvest";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "seedShortageaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateFarmerSeedClient();
                storeClient.eventSourceId = "seedShortage";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "medicalSuppliesShortageaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreatePharmacistClient();
                storeClient.eventSourceId = "medicalSuppliesShortage";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "water_treatment_breakdownaddClientAction", () =>
            {
                // Exactly one client is added: the panic buyer when the roll succeeds, otherwise
                // the corporate buyer.
                if (RNG.Roll(50))
                {
                    StoreClient panic = StoreClientListEvent.CreatePanicBuyerClient();
                    panic.eventSourceId = "water_treatment_breakdown";
                    PlayerStore.Instance.storeClientManager.AddClient(panic);
                }
                else
                {
                    StoreClient corporate = StoreClientListEvent.CreateCorporateBuyerClient();
                    corporate.eventSourceId = "water_treatment_breakdown";
                    PlayerStore.Instance.storeClientManager.AddClient(corporate);
                }
            }
        },
        {
            "scheduled_treatment_maintenanceaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateGenericWaterBuyer();
                storeClient.eventSourceId = "scheduled_treatment_maintenance";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "miner_return_ice_asteroidaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateIceMiner();
                storeClient.eventSourceId = "miner_return_ice_asteroid";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "lower_level_mob_justiceaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateLynchingCitizen();
                storeClient.eventSourceId = "lower_level_mob_justice";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "storeroom_excavatedaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateScavengerHouseholdClient();
                storeClient.eventSourceId = "storeroom_excavated";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "miningExpeditionReturnaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientList.CreateMiner();
                storeClient.eventSourceId = "miningExpeditionReturn";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "construction_projectaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreateForeman();
                storeClient.eventSourceId = "construction_project";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "meteorShoweraddClientAction", () =>
            {
                // Uses the same foreman factory as the construction project entry and differs only
                // in eventSourceId.
                StoreClient storeClient = StoreClientListEvent.CreateForeman();
                storeClient.eventSourceId = "meteorShower";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "crackdownaddClientAction", () =>
            {
                // Its key matches the security Crackdown operation, whose identifier is
                // "crackdown".
                StoreClient storeClient = StoreClientList.CreateInspectionClient();
                storeClient.eventSourceId = "crackdown";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "powerShortageaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreatePowerEventLLBuyer();
                storeClient.eventSourceId = "powerShortage";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "powerPlantMaintenanceaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreatePowerMaintenanceEventLLBuyer();
                storeClient.eventSourceId = "powerPlantMaintenance";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
            }
        },
        {
            "stationWideBlackoutaddClientAction", () =>
            {
                StoreClient storeClient = StoreClientListEvent.CreatePowerEventULBuyer();
                storeClient.eventSourceId = "stationWideBlackout";
                PlayerStore.Instance.storeClientManager.AddClient(storeClient);
                // The UL buyer is always added. The shopkeeper is an extra client added only when
                // this roll succeeds.
                if (RNG.Roll(25))
                {
                    StoreClient shopkeeper = StoreClientListEvent.CreatePanickedShopkeeperBuyer();
                    shopkeeper.eventSourceId = "stationWideBlackout";
                    PlayerStore.Instance.storeClientManager.AddClient(shopkeeper);
                }
            }
        },
        {
            "cruiseShipDockedaddClientAction", () =>
            {
                // Exactly one tourist is added. Each later roll runs only if the earlier one
                // failed, and the junk souvenir buyer is the fallback.
                if (RNG.Roll(33))
                {
                    StoreClient client = StoreClientList.CreateCluelessTouristBuyer();
                    client.eventSourceId = "cruiseShipDocked";
                    PlayerStore.Instance.storeClientManager.AddClient(client);
                }
                else if (RNG.Roll(33))
                {
                    StoreClient client = StoreClientList.CreateTouristWeaponSouvenirBuyer();
                    client.eventSourceId = "cruiseShipDocked";
                    PlayerStore.Instance.storeClientManager.AddClient(client);
                }
                else
                {
                    StoreClient client = StoreClientList.CreateTouristJunkSouvenirBuyer();
                    client.eventSourceId = "cruiseShipDocked";
                    PlayerStore.Instance.storeClientManager.AddClient(client);
                }
            }
        },
        {
            "oxymoreWaveaddClientAction", () =>
            {
                // There is no else branch, so when both rolls fail this event adds no client.
                if (RNG.Roll(33))
                {
                    StoreClient client = StoreClientListEvent.CreateClinicVolunteerClient();
                    client.eventSourceId = "oxymoreWave";
                    PlayerStore.Instance.storeClientManager.AddClient(client);
                }
                else if (RNG.Roll(33))
                {
                    StoreClient client = StoreClientListTierSubstance.CreateDesperateAddict();
                    client.eventSourceId = "oxymoreWave";
                    PlayerStore.Instance.storeClientManager.AddClient(client);
                }
            }
        },
    };

    /// <summary>
    /// InitNormalEvent appends this suffix to an identifier to form the add-client key.
    /// </summary>
    public const string ADD_CLIENT_ACTION = "addClientAction";
}
