global using ArmyId = SoldierId;
