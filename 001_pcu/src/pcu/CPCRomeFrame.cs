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
	}
}

internal partial class Module1
{
	/// <summary>
	/// Destructor: frees the parts and the lock.
	/// </summary>
	internal static unsafe void gje(pcu.CPCRomeFrame* self)
	{
		if (self->ImageManager != null)
		{
			DestroyImageManager(self->ImageManager, 1u);
		}
		if (self->PicconDB != null)
		{
			hbr(&self->PicconDB->Items);
			delete(self->PicconDB);
		}
		if (self->LUTManager != null)
		{
			ClearJa(&self->LUTManager->Current.Points);
			delete(self->LUTManager);
		}
		delete(self->PicConManager);
		DestroyPreviewAdjustmentManager(self->PreviewAdjustmentManager);
		DeleteCriticalSection(&self->Mutex.Section);
		self->ImageManager = null;
		self->PicconDB = null;
		self->LUTManager = null;
		self->PicConManager = null;
		self->PreviewAdjustmentManager = null;
	}
}
