/*
 * Merges the asset management blocks from a positive implicit-read response into the requesting
 * device's block tree. For each block in the record, a breadth-first walk of the device's tree
 * finds an existing block with the same location and an enclosing parent block. When no block
 * matches, a new block from the domain factory is used. The block's fields are overwritten and it
 * is moved under that parent, or to the device root. Each block handled is noted in addedBlocks.
 * Only after all blocks are merged does a second walk remove tree blocks this response did not
 * produce.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    public class AssetManagementProcessor : CyclicRecordProcessor
    {
        /// <summary>
        /// Gives access to the read-implicit processor manager for request matching and to the
        /// domain factory that creates new blocks.
        /// </summary>
        private readonly ScannerDataManager dataManager;

        /// <summary>
        /// Blocks placed or updated while handling the current record. ClearOldBlocks reads this
        /// list, so it must be filled before that call.
        /// </summary>
        private List<IScannerAmBlock> addedBlocks;

        public AssetManagementProcessor(ScannerDataManager dataManager, IReadImplicitActions actions) : base(actions)
        {
            this.dataManager = dataManager;
        }

        /// <summary>
        /// Accepts only positive asset-management implicit-read responses, and only when they match
        /// a cyclic request tracked by the read-implicit processor. Both checks must hold.
        /// </summary>
        public override bool IsValid(Packet packet)
        {
            return packet.Validate(ResponseTypes.ReadImplicitAsPositiveResponse) &&
                this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry request, bool isOnDemand)
        {
            var assetManagement = packet.RpcDatagram().PnioCmImplicitRead.AssetManagementRecord;
            // The record is null when the response carries no asset management data, and then the
            // device's tree is left untouched.
            if (assetManagement != null)
            {
                // A fresh list for each record keeps blocks from earlier responses from being
                // spared by ClearOldBlocks.
                this.addedBlocks = new List<IScannerAmBlock>();

                var deviceAmInfo = request.Parameters.Device.ScannerAmInfo;
                foreach (var block in assetManagement.AssetManagementInfo.AssetManagementBlocks)
                {
                    this.CreateGenericBlock(deviceAmInfo, block.AmInfo);
                }

                // Pruning runs after every block is merged. Running it earlier would remove blocks
                // that later entries of the same record still update.
                this.ClearOldBlocks(deviceAmInfo);
            }
        }

        /// <summary>
        /// Walks the whole tree breadth-first from the device's top-level blocks. A block not in
        /// addedBlocks is removed from the device root if it sits there. Otherwise it is removed
        /// from the first already visited block that lists it as a child. Visited blocks are
        /// recorded in discoveredBlocks before their children are queued, so a child's parent is
        /// already there when the child is reached.
        /// </summary>
        private void ClearOldBlocks(IScannerAmInfo deviceAmInfo)
        {
            var referenceList = new List<IScannerAmBlock>();
            // A copy is walked so that removals from deviceAmInfo.AmBlocks do not change the list
            // being iterated.
            referenceList.AddRange(deviceAmInfo.AmBlocks);
            var discoveredBlocks = new List<IScannerAmBlock>();
            while (referenceList.Any())
            {
                var currentBlock = referenceList.FirstOrDefault();
                referenceList.Remove(currentBlock);

                if (!this.addedBlocks.Contains(currentBlock))
                {
                    if (deviceAmInfo.AmBlocks.Contains(currentBlock))
                    {
                        deviceAmInfo.RemoveAmBlock(currentBlock);
                    }
                    else
                    {
                        var parentBlock = discoveredBlocks.FirstOrDefault(p => p.AmBlocks.Contains(currentBlock));
                        parentBlock?.RemoveAmBlock(currentBlock);
                    }
                }

                discoveredBlocks.Add(currentBlock);
                // Children of a removed block are still queued and visited, so they are checked
                // against addedBlocks as well.
                referenceList.AddRange(currentBlock.AmBlocks);
            }
        }

        /// <summary>
        /// Merges one response block: finds or creates its counterpart, copies the response values
        /// into it, then places it under the matching parent, or at the root when no parent
        /// matches. It is first detached from its former position. A block already in the right
        /// place is not moved.
        /// </summary>
        private void CreateGenericBlock(IScannerAmInfo deviceAmInfo, IAmInfo amInfo)
        {
            var parentCurrentBlock = GetParentAndCurrentBlock(deviceAmInfo, amInfo);
            var parentBlock = parentCurrentBlock.Item1;
            var dataBlock = parentCurrentBlock.Item2;

            UpdateDataBlock(amInfo, dataBlock);

            if (parentBlock != null)
            {
                if (!parentBlock.AmBlocks.Contains(dataBlock))
                {
                    this.DetachBlock(deviceAmInfo, dataBlock);
                    parentBlock.AddAmBlock(dataBlock);
                }
            }
            else
            {
                if (!deviceAmInfo.AmBlocks.Contains(dataBlock))
                {
                    this.DetachBlock(deviceAmInfo, dataBlock);
                    deviceAmInfo.AddAmBlock(dataBlock);
                }
            }

            this.addedBlocks.Add(dataBlock);
        }

        /// <summary>
        /// Removes the block from the device root if it is there. Otherwise it searches
        /// breadth-first for the first block listing it as a child and removes it only from that
        /// block. A block not in the tree, such as a newly created one, is left as is.
        /// </summary>
        private void DetachBlock(IScannerAmInfo deviceAmInfo, IScannerAmBlock block)
        {
            if (deviceAmInfo.AmBlocks.Contains(block))
            {
                deviceAmInfo.RemoveAmBlock(block);
                return;
            }
            var referenceList = new List<IScannerAmBlock>();
            referenceList.AddRange(deviceAmInfo.AmBlocks);
            while (referenceList.Any())
            {
                var currentBlock = referenceList.FirstOrDefault();
                referenceList.Remove(currentBlock);
                if (currentBlock.AmBlocks.Contains(block))
                {
                    currentBlock.RemoveAmBlock(block);
                    return;
                }
                referenceList.AddRange(currentBlock.AmBlocks);
            }
        }

        /// <summary>
        /// Visits every block of the tree breadth-first. A block whose location equals the response
        /// location becomes the target, and a block whose location encloses it becomes the parent.
        /// When several match, the last one visited wins, which in breadth-first order is one at
        /// the greatest depth. If nothing matches, the factory block created up front is returned
        /// with a null parent.
        /// </summary>
        private Tuple<IScannerAmBlock, IScannerAmBlock> GetParentAndCurrentBlock(IScannerAmInfo deviceAmInfo, IAmInfo amInfo)
        {
            IScannerAmBlock parentBlock = null;
            var dataBlock = this.dataManager.DomainFactory.CreateAmBlock();
            var referenceList = new List<IScannerAmBlock>();
            referenceList.AddRange(deviceAmInfo.AmBlocks);
            while (referenceList.Any())
            {
                var currentBlock = referenceList.FirstOrDefault();
                referenceList.Remove(currentBlock);

                var scannerlocation = currentBlock.AmLocation;
                if (this.CompareLocation(scannerlocation, amInfo.AmLocation))
                {
                    dataBlock = currentBlock;
                }
                else if (this.CompareParentLocation(scannerlocation, amInfo.AmLocation))
                {
                    parentBlock = currentBlock;
                }
                referenceList.AddRange(currentBlock.AmBlocks);
            }
            return Tuple.Create(parentBlock, dataBlock);
        }

        /// <summary>
        /// Overwrites every identification, location and revision field with the response values,
        /// including on an existing block. ImSoftwareRevision becomes an empty string and
        /// ImUniqueIdentifier null when the response lacks them.
        /// </summary>
        private void UpdateDataBlock(IAmInfo amInfo, IScannerAmBlock dataBlock)
        {
            dataBlock.AmDeviceIdentification.DeviceId = amInfo.AmDeviceIdentification.DeviceId;
            dataBlock.AmDeviceIdentification.DeviceSubId = amInfo.AmDeviceIdentification.DeviceSubId;
            dataBlock.AmDeviceIdentification.Organization = amInfo.AmDeviceIdentification.Organization;
            dataBlock.AmDeviceIdentification.VendorId = amInfo.AmDeviceIdentification.VendorId;

            dataBlock.AmLocation.BeginSlotNumber = amInfo.AmLocation.BeginSlotNumber;
            dataBlock.AmLocation.BeginSubslotNumber = amInfo.AmLocation.BeginSubslotNumber;
            dataBlock.AmLocation.EndSlotNumber = amInfo.AmLocation.EndSlotNumber;
            dataBlock.AmLocation.EndSubslotNumber = amInfo.AmLocation.EndSubslotNumber;
            dataBlock.AmLocation.Structure = amInfo.AmLocation.Structure;
            dataBlock.AmLocation.Level0 = amInfo.AmLocation.Level0;
            dataBlock.AmLocation.Level1 = amInfo.AmLocation.Level1;
            dataBlock.AmLocation.Level2 = amInfo.AmLocation.Level2;
            dataBlock.AmLocation.Level3 = amInfo.AmLocation.Level3;
            dataBlock.AmLocation.Level4 = amInfo.AmLocation.Level4;
            dataBlock.AmLocation.Level5 = amInfo.AmLocation.Level5;
            dataBlock.AmLocation.Level6 = amInfo.AmLocation.Level6;
            dataBlock.AmLocation.Level7 = amInfo.AmLocation.Level7;
            dataBlock.AmLocation.Level8 = amInfo.AmLocation.Level8;
            dataBlock.AmLocation.Level9 = amInfo.AmLocation.Level9;
            dataBlock.AmLocation.Level10 = amInfo.AmLocation.Level10;
            dataBlock.AmLocation.Level11 = amInfo.AmLocation.Level11;

            dataBlock.AmHardwareRevision = amInfo.AmHardwareRevision;
            dataBlock.AmSoftwareRevision = amInfo.AmSoftwareRevision;
            dataBlock.AmTypeIdentification = amInfo.AmTypeIdentification;
            dataBlock.ImAnnotation = amInfo.ImAnnotation;
            dataBlock.ImHardwareRevision = amInfo.ImHardwareRevision.ToString();
            dataBlock.ImOrderId = amInfo.ImOrderId;
            dataBlock.ImSerialNumber = amInfo.ImSerialNumber;
            dataBlock.ImSoftwareRevision = (amInfo.ImSoftwareRevision == null) ? string.Empty : amInfo.ImSoftwareRevision.SoftwareRevision;
            dataBlock.ImUniqueIdentifier = amInfo.ImUniqueIdentifier?.ToString();
        }

        /// <summary>
        /// For a level structure, compares the stored levels position by position with the
        /// response's levels; otherwise all four slot and subslot bounds must be equal. The
        /// structure type is taken from the response location only.
        /// </summary>
        private bool CompareLocation(IScannerAmLocation location, AmLocation amLocation)
        {
            var lastLocationsMatch = true;
            if (amLocation.Structure == AmStructure.LevelStructure)
            {
                var levelList = location.Levels.ToList();
                for (var j = 0; j < levelList.Count; j++)
                {
                    lastLocationsMatch &= levelList[j] == amLocation.Levels[j];
                }
            }
            else
            {
                lastLocationsMatch &= location.BeginSlotNumber == amLocation.BeginSlotNumber;
                lastLocationsMatch &= location.BeginSubslotNumber == amLocation.BeginSubslotNumber;
                lastLocationsMatch &= location.EndSlotNumber == amLocation.EndSlotNumber;
                lastLocationsMatch &= location.EndSubslotNumber == amLocation.EndSubslotNumber;
            }
            return lastLocationsMatch;
        }

        /// <summary>
        /// Tests whether the stored location encloses the response location. For a level structure,
        /// there must be a position j inside a fully matching prefix where stored level j+1 is 1023
        /// and the shared level j is not 1023. For example, stored 5,1023 against response 5,3
        /// matches at j=0. After the first differing level, doCompare stays false. For slot bounds,
        /// stored begin bounds must be less than or equal and end bounds greater than or equal, so
        /// 1/1 to 4/3 encloses 2/1 to 3/2.
        /// </summary>
        private bool CompareParentLocation(IScannerAmLocation location, AmLocation amLocation)
        {
            var lastLocationsMatch = true;
            if (amLocation.Structure == AmStructure.LevelStructure)
            {
                lastLocationsMatch = false;
                var doCompare = true;
                var levelList = location.Levels.ToList();
                for (var j = 0; j < levelList.Count - 1; j++)
                {
                    if (levelList[j] != amLocation.Levels[j])
                    {
                        doCompare = false;
                    }
                    if (doCompare && levelList[j + 1] == 1023 && amLocation.Levels[j] != 1023 && levelList[j] == amLocation.Levels[j])
                    {
                        lastLocationsMatch = true;
                    }
                }
            }
            else
            {
                lastLocationsMatch &= (location.BeginSlotNumber <= amLocation.BeginSlotNumber);
                lastLocationsMatch &= (location.BeginSubslotNumber <= amLocation.BeginSubslotNumber);
                lastLocationsMatch &= (location.EndSlotNumber >= amLocation.EndSlotNumber);
                lastLocationsMatch &= (location.EndSubslotNumber >= amLocation.EndSubslotNumber);
            }
            return lastLocationsMatch;
        }
    }
}
