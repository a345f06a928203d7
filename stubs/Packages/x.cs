namespace PerpetualEngine.Storage { }
