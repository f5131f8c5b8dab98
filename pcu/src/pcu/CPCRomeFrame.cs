namespace pcu
{
	// The engine: its lock and its parts, each owned through a pointer (null when not made).
	internal unsafe struct CPCRomeFrame
	{
		public CPcuMutex Mutex;
		public CPCPicconDB* PicconDB;
		public CPicConManager* PicConManager;
		public CPicConLUTManager* LUTManager;
		public CPreviewAdjustmentManager* PreviewAdjustmentManager;
		public CImageManager* ImageManager;
		// The progress cells of the managed face (loading, rendering), 0..100; it owns them.
		public int* ProgressLoading;
		public int* ProgressRendering;
		// The picture-control version chosen: 1 (NCP), 2 (NP2), 0 before a product is chosen.
		public int Version;
		// The current parameters: the working copy of the current entry (its id in
		// PictureControlID) with the edits not saved yet, its custom curve included; null when no
		// entry is current. Read it through GetCurrentParameters.
		public _pcuparameters* Current;
	}
}

internal partial class Module1
{
	/// <summary>
	/// Destructor: frees the parts and the lock.
	/// </summary>
	internal static unsafe void DestructRomeFrame(pcu.CPCRomeFrame* self)
	{
		if (self->ImageManager != null)
		{
			DestroyImageManager(self->ImageManager, 1u);
		}
		if (self->PicconDB != null)
		{
			DestroyPicconItemList(&self->PicconDB->Items);
			delete(self->PicconDB);
		}
		if (self->LUTManager != null)
		{
			ClearPositionVector(&self->LUTManager->Current.Points);
			delete(self->LUTManager);
		}
		delete(self->PicConManager);
		DestroyPreviewAdjustmentManager(self->PreviewAdjustmentManager);
		ReleaseCurrent(self);
		DeleteCriticalSection(&self->Mutex.Section);
		self->ImageManager = null;
		self->PicconDB = null;
		self->LUTManager = null;
		self->PicConManager = null;
		self->PreviewAdjustmentManager = null;
	}
}
